/*
 * Pairs an item model of type T with an integer Num, both settable after construction through
 * public properties.
 */
using Edge.Core.Item;

namespace Edge.Data.Models
{
    public class ItemContainerModel<T> where T : AbstractItemModel
    {
        // Shouldn't construct this without parameters.
        private ItemContainerModel()
        {
        }

        public ItemContainerModel(T item, int num)
        {
            Item = item;
            Num = num;
        }

        public T Item { get; set; }

        public int Num { get; set; }
    }
}
