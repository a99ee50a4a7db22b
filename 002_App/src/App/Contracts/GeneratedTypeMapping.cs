/*
 * Immutable record of one generated output: the source type plus a method name, a file name and a
 * suffix. The values are read through getter methods rather than properties.
 */
namespace App.Contracts
{
    internal class GeneratedTypeMapping
    {
        private readonly System.Type targetType;
        private readonly string methodName;
        private readonly string fileName;
        private readonly string suffix;

        /// <summary>
        /// Values are stored as given, with no null or empty checks. The fields are readonly, so
        /// they can't change after construction.
        /// </summary>
        internal GeneratedTypeMapping(
            System.Type
                targetType,
            string
                methodName,
            string
                fileName,
            string
                suffix)
        {
            this.targetType = targetType;
            this.methodName = methodName;
            this.fileName = fileName;
            this.suffix = suffix;
        }

        public System.Type TargetType()
        {
            return targetType;
        }

        public string MethodName()
        {
            return methodName;
        }

        public string FileName()
        {
            return fileName;
        }

        public string Suffix()
        {
            return suffix;
        }
    }
}
