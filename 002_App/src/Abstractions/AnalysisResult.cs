/*
 * Carries the outcome of inspecting an array schema: how many array levels were crossed, the
 * element schema that was reached, and flags saying how that element is classified and registered.
 * ArrayElementAnalyzer fills it through object initializers, and CreateEmpty gives the result for
 * input that is not an array.
 */
using App.Documents;

namespace Abstractions
{
    internal class AnalysisResult
    {
        private int _depth;
        private PathEntry _node;
        private bool _isScalar;
        private bool _isResolved;
        private bool _isDefined;
        private bool _isAliased;
        private bool _isObject;

        public int Depth
        {
            get { return _depth; }
            set { _depth = value; }
        }

        public PathEntry Node
        {
            get { return _node; }
            set { _node = value; }
        }

        /// <summary>
        /// Computed from Depth rather than stored, and true from 2 upward; for example, an array of
        /// arrays analyzed from the top reports Depth 2, while a plain array reports Depth 1.
        /// </summary>
        public bool IsNested
        {
            get { return Depth > 1; }
        }

        public bool IsScalar
        {
            get { return _isScalar; }
            set { _isScalar = value; }
        }

        public bool IsResolved
        {
            get { return _isResolved; }
            set { _isResolved = value; }
        }

        public bool IsDefined
        {
            get { return _isDefined; }
            set { _isDefined = value; }
        }

        public bool IsAliased
        {
            get { return _isAliased; }
            set { _isAliased = value; }
        }

        public bool IsObject
        {
            get { return _isObject; }
            set { _isObject = value; }
        }

        public static AnalysisResult CreateEmpty()
        {
            return new AnalysisResult
            {
                Depth = 0,
                Node = null,
                IsScalar = false,
                IsResolved = false,
                IsDefined = false,
                IsAliased = false,
                IsObject = false
            };
        }
    }
}
