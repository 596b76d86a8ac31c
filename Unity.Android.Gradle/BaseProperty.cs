/*
 * A named leaf element. Its raw string is the value alone, and ToString writes the whole line with
 * the name and the assign type.
 */
namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing a gradle property, a name with a value.
    /// </summary>
    public abstract class BaseProperty : BaseElement
    {
        private readonly string m_Name;

        private readonly AssignType m_AssignType;

        protected BaseProperty(string name, AssignType assignType)
        {
            m_Name = name;
            m_AssignType = assignType;
        }

        protected BaseProperty(BaseProperty property) : base(property)
        {
            m_Name = property.m_Name;
            m_AssignType = property.m_AssignType;
        }

        /// <summary>
        /// Gets the property name.
        /// </summary>
        public string GetName()
        {
            return m_Name;
        }

        public override string GetUniqueName()
        {
            return m_Name;
        }

        /// <summary>
        /// Gets the property as it is written in a file.
        /// </summary>
        public override string ToString()
        {
            if (IsEmpty())
                return string.Empty;
            return m_AssignType == AssignType.Equals ? $"{m_Name}={GetRaw()}" : $"{m_Name} {GetRaw()}";
        }
    }
}
