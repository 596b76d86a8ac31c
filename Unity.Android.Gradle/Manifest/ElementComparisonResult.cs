/*
 * Records a pair of elements together with a flags score of which aspects of them matched.
 */
namespace Unity.Android.Gradle.Manifest
{
    internal class ElementComparisonResult
    {
        [System.Flags]
        internal enum ElementMatchScore
        {
            /// <summary>
            /// The flags combine by bitwise OR, so a match on both name and attributes scores 1 | 2
            /// = 3.
            /// </summary>
            None            = 0,
            SameName        = 1,
            SameAttributes  = 2,
            SameChildrenNames  = 4,
            SameChildrenAttributes  = 8,
        }

        public ElementMatchScore MatchScore { get; }
        public BaseElement First { get; }
        public BaseElement Second { get; }

        public ElementComparisonResult(BaseElement first, BaseElement second, ElementMatchScore matchScore)
        {
            First = first;
            Second = second;
            MatchScore = matchScore;
        }

        public bool IsComparingElements(BaseElement first, BaseElement second)
        {
            return first == First && second == Second;
        }

        /// <summary>
        /// Checks the pair with the roles swapped, so a stored result can be found for either
        /// argument order.
        /// </summary>
        public bool IsComparingElementsReverse(BaseElement first, BaseElement second)
        {
            return first == Second && second == First;
        }
    }
}
