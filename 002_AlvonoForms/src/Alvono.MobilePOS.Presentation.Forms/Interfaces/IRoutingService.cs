/*
 * Routes to view models either by type alone or with a prepared instance, as a normal or child
 * route, and can return to the root or toggle silent mode.
 */
namespace Alvono.Forms.Interfaces
{
    public interface IRoutingService
    {
        void RouteTo<TViewModel>()
          where TViewModel : IViewModelBase;

        void RouteTo<TViewModel>(TViewModel viewModel)
          where TViewModel : IViewModelBase;

        void RouteToChild<TViewModel>()
            where TViewModel : IViewModelBase;

        void RouteToChild<TViewModel>(TViewModel viewModel)
          where TViewModel : IViewModelBase;

        void RouteToRoot();

        void SetSilentMode(bool silent);
    }
}
