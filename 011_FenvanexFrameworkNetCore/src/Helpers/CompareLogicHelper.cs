using KellermanSoftware.CompareNetObjects;

namespace Fenvanex.Framework.Net.Core.Helpers
{
    public static class CompareLogicHelper
    {
        /// <summary>
        /// A comparer that walks public properties and reports up to maxDifferences differences.
        /// </summary>
        public static CompareLogic GetSimpleCompareLogic(int maxDifferences)
            => new(new ComparisonConfig { MaxDifferences = maxDifferences, CompareFields = false, IgnoreCollectionOrder = true });
    }
}
