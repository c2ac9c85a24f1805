/*
 * Contracts for collections: the plain one sorts by column name, and the generic one adds bulk
 * add, remove, replace and filter of typed items.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Alvono.Base.Base.Extensions;

public interface IObservableCollectionEx
{
    void OrderBy(string columnName);
    void OrderByDesc(string columnName);
}

public interface IObservableCollectionEx<T> : IObservableCollectionEx
{
   /// <summary>
   /// AddRange defaults to an Add notification and RemoveRange to Reset.
   /// </summary>
   void AddRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Add);
   void RemoveRange(IEnumerable<T> collection, NotifyCollectionChangedAction notificationMode = NotifyCollectionChangedAction.Reset);
   void Replace(T item);
   void ReplaceRange(IEnumerable<T> collection);

   void Filter(IList<T> srcItems, string filterText);
}
