using SimpleInjector;

namespace Telvorix.AnalirLight.Core.Infra
{
    /// <summary>
    /// The one container of the application; the program registers into it at start and the classes resolve from it.
    /// </summary>
    public static class TelvorixDepedencyContainer
    {
        public static Container Container { get; } = new Container();

        public static T Get<T>() where T : class
        {
            return Container.GetInstance<T>();
        }
    }
}
