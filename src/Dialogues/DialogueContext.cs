/*
 * Registers DialogueSession as one shared instance with the injection binder on Bind, and removes
 * that binding on Unbind.
 */
using strange.extensions.injector.api;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Dialogues
{
	public class DialogueContext : IInjectionContext
	{
		public DialogueContext()
		{
		}

		public void Bind(IInjectionBinder binder)
		{
			binder
				.Bind<DialogueSession>().ToSingleton();
		}

		public void Unbind(IInjectionBinder binder)
		{
			binder
				.Unbind<DialogueSession>();
		}
	}
}
