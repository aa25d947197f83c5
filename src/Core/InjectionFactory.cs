/*
 * Creates objects through Activator.CreateInstance with the given constructor arguments, then lets
 * the strange injector fill their injected members; InjectInto does only the injection step.
 */
using System;
using strange.extensions.injector.api;

namespace Alsanor.Adv5.Core
{
	public class InjectionFactory
	{
		/// <summary>
		/// Set only by the IInjector constructor, and every method below uses it.
		/// </summary>
		private readonly IInjector injector;

		public InjectionFactory()
		{
		}

		public InjectionFactory(IInjector injector)
		{
			this.injector = injector;
		}
		
		public virtual T Create<T>(params object[] args)
		{
			// Throws when no constructor matches args, before any injection happens.
			T result = (T)Activator.CreateInstance(typeof(T), args);
			this.injector.Inject(result, false);
			return result;
		}

		public object Create(Type type, params object[] args)
		{
			var result = Activator.CreateInstance(type, args);
			this.injector.Inject(result, false);
			return result;
		}

		public void InjectInto(object instance)
		{
			this.injector.Inject(instance, false);
		}
	}
}
