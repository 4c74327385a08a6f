using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace obvenor.Utils
{
    /// <summary>
    /// Picks items with probability proportional to Weight. Items with weight 0 are never picked.
    /// </summary>
    public class RandomWeightedPicker<T> where T : IWeighted
    {
        private readonly IEnumerable<T> _items;
        private readonly double         _totalWeight;

        public RandomWeightedPicker(IEnumerable<T> items)
        {
            // Copies the items and sums the weights once, so later changes to the source don't
            // affect picks.
            var itemsArray = items as T[] ?? items.ToArray();
            _items = new List<T>(itemsArray);
            _totalWeight = itemsArray.Sum(item => item.Weight);
        }

        public T Next()
        {
            double random = Random.Range(0f, (float) _totalWeight);
            // The float range includes its end, and the cast may round up: a roll at or past the
            // total takes the last item that has weight. With no items, Last finds no match.
            if (random >= _totalWeight)
                return _items.Last(item => item.Weight > 0);
            // Subtracts weights in order until the remainder goes negative. Example: weights 1 and
            // 3 give a total of 4. A roll of 2.5 gives 1.5, then -1.5, so the second item is
            // picked.
            return _items.First(item => (random -= item.Weight) < 0);
        }
    }
}
