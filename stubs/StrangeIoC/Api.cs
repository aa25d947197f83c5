// Stand-in for StrangeIoC's strange.extensions.injector.api: the binder, binding and injector interfaces the game uses.
namespace strange.extensions.injector.api
{
    public interface IInjectionBinding
    {
        IInjectionBinding ToSingleton();
        IInjectionBinding ToValue(object value);
    }

    public interface IInjectionBinder
    {
        IInjector injector { get; }
        IInjectionBinding Bind<T>();
        void Unbind<T>();
        T GetInstance<T>();
    }

    public interface IInjector
    {
        IInjectionBinder binder { get; }
        void Inject(object target);
        void Inject(object target, bool attemptConstructorInjection);
    }
}
