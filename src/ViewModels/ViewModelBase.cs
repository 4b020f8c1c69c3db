/*
 * Shared ReactiveObject base through which deriving view models get ReactiveUI property-change
 * notification.
 */
using ReactiveUI;

namespace ZoomOSCSidecar.ViewModels
{
    public class ViewModelBase : ReactiveObject
    {
    }
}
