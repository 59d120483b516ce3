using UnityEngine;

namespace NorviVan.UI
{
    /// <summary>
    /// Basic class for displaying data in an observer fashion with optional custom typing
    /// </summary>
    public class DataItemDisplayBase<T> : MonoBehaviour, IDataItemDisplay
    {
        protected T data;

        private void Refresh()
        {
            SetData(GetData());
        }

        public object GetData()
        {
            return data;
        }
        public T GetItem()
        {
            return data;
        }

        /// <summary>
        /// The cast throws if the data is not of type T.
        /// </summary>
        public virtual void SetData(object data)
        {
            this.data = (T)data;
        }
    }
}
