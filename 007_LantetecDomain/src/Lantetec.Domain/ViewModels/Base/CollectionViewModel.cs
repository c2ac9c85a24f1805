/*
 * Gives view models a collection-typed Data that is already an empty ObservableCollectionEx when
 * construction ends, rather than null.
 */
using Alvono.Base.Base.Extensions;
using Alvono.Forms.ViewModels.Base;

namespace Alvono.Forms.ViewModels
{
    public abstract class CollectionViewModel<TItem> : BaseDataViewModel<ObservableCollectionEx<TItem>>
    {
        public CollectionViewModel()
        {
            Data = new ObservableCollectionEx<TItem>();
        }
    }
}
