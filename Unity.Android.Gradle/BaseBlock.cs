/*
 * An element that holds other elements: default elements, declared by the subclass, and custom
 * elements, added by callers or by parsing; elements read from a file are written in its order.
 * A block without a name is written as its children one per line; a named block wraps them in braces. A raw string set on the block
 * replaces all of its children. Parse reads file text into the tree: a statement whose name
 * matches a default element fills it, and any other statement goes to SetCustomElementIfSupported
 * and, when no element takes it, becomes a custom Element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unity.Android.Gradle
{
    /// <summary>
    /// Class representing a gradle block, an element which contains other elements.
    /// </summary>
    public abstract class BaseBlock : BaseElement
    {
        private readonly string m_Name;

        private readonly List<BaseElement> m_DefaultElements = new List<BaseElement>();

        private readonly List<BaseElement> m_Elements = new List<BaseElement>();

        /// <summary>
        /// IDs of the elements in the order that <see cref="Parse"/> met them in the file.
        /// </summary>
        private readonly List<uint> m_FileOrder = new List<uint>();

        /// <summary>
        /// Gets the elements declared by the block type, in declaration order.
        /// </summary>
        internal IReadOnlyList<BaseElement> DefaultElements => m_DefaultElements;

        /// <summary>
        /// Gets the custom elements added to the block.
        /// </summary>
        internal IReadOnlyList<BaseElement> Elements => m_Elements;

        /// <summary>
        /// A constructor for a block without a name, such as a whole file.
        /// </summary>
        protected BaseBlock() {}

        /// <summary>
        /// A constructor for a named block, written as <c>name { ... }</c>.
        /// </summary>
        /// <param name="blockName">Name of the block.</param>
        protected BaseBlock(string blockName)
        {
            m_Name = blockName;
        }

        /// <summary>
        /// A copy constructor, which clones the custom elements. Subclasses clone their default elements with
        /// <see cref="CloneDefaultElement{T}"/>.
        /// </summary>
        /// <param name="block">A block to copy from.</param>
        protected BaseBlock(BaseBlock block) : base(block)
        {
            m_Name = block.m_Name;
            m_FileOrder.AddRange(block.m_FileOrder);
            foreach (var element in block.m_Elements)
            {
                var clone = element.Clone();
                clone.Parent = this;
                m_Elements.Add(clone);
            }
        }

        /// <summary>
        /// Gets the block name.
        /// </summary>
        /// <returns>The block name, null for a block without a name.</returns>
        public string GetName()
        {
            return m_Name;
        }

        public override string GetUniqueName()
        {
            return m_Name ?? GetType().Name;
        }

        /// <summary>
        /// Gets the elements read from a file in the order it had them, then the others: default elements in
        /// declaration order, then custom elements.
        /// </summary>
        internal IEnumerable<BaseElement> AllElements()
        {
            var elements = m_DefaultElements.Concat(m_Elements).ToList();
            return m_FileOrder.Select(id => elements.FirstOrDefault(e => e.GetID() == id)).Where(e => e != null)
                .Concat(elements.Where(e => !m_FileOrder.Contains(e.GetID())));
        }

        /// <summary>
        /// Registers a default element of this block.
        /// </summary>
        protected T InitDefaultElement<T>(T element) where T : BaseElement
        {
            element.Parent = this;
            m_DefaultElements.Add(element);
            return element;
        }

        /// <summary>
        /// Registers a clone of a default element of the block being copied, in place of an element with the same ID.
        /// </summary>
        protected T CloneDefaultElement<T>(T element) where T : BaseElement
        {
            var clone = (T)element.Clone();
            clone.Parent = this;
            var index = m_DefaultElements.FindIndex(e => e.GetID() == clone.GetID());
            if (index >= 0)
                m_DefaultElements[index] = clone;
            else
                m_DefaultElements.Add(clone);
            return clone;
        }

        /// <summary>
        /// Returns a default element of this block, which must still be a child of it.
        /// </summary>
        protected T GetElementWithValidation<T>(T element) where T : BaseElement
        {
            if (element.Parent != this)
                throw new InvalidOperationException($"Element ({element.GetUniqueName()}) is not a child of ({GetUniqueName()}).");
            return element;
        }

        /// <summary>
        /// Adds a custom element to this block.
        /// </summary>
        /// <param name="element">Element to be added.</param>
        public void AddElement(BaseElement element)
        {
            element.Parent = this;
            m_Elements.Add(element);
            m_Version++;
        }

        /// <summary>
        /// Removes the custom element with the given ID from this block, leaving it detached.
        /// </summary>
        /// <param name="id">Element identification number.</param>
        public void RemoveElement(uint id)
        {
            var element = m_Elements.FirstOrDefault(e => e.GetID() == id);
            if (element == null)
                return;
            m_Elements.Remove(element);
            element.Parent = null;
            m_Version++;
        }

        public override BaseElement Remove()
        {
            base.Remove();
            ClearChildren();
            return this;
        }

        public override void Clear()
        {
            base.Clear();
            ClearChildren();
        }

        private void ClearChildren()
        {
            // Children stay attached, so the children of a removed block still see it as removed.
            foreach (var element in AllElements())
                element.Clear();
        }

        internal override bool IsEmpty()
        {
            return RawValue == null && AllElements().All(e => e.IsEmpty());
        }

        /// <summary>
        /// Gets the raw string of this block, or the text of its children when it has none.
        /// </summary>
        /// <returns>Block content, null when empty.</returns>
        public override string GetRaw()
        {
            if (RawValue != null)
                return RawValue;
            var lines = AllElements().Where(e => !e.IsEmpty()).Select(e => e.ToString()).ToList();
            return lines.Count == 0 ? null : string.Join("\n", lines);
        }

        /// <summary>
        /// Gets the block as it is written in a file.
        /// </summary>
        public override string ToString()
        {
            var content = GetRaw();
            if (content == null)
                return string.Empty;
            if (string.IsNullOrEmpty(m_Name))
                return content;
            return $"{m_Name} {{\n    {content.Replace("\n", "\n    ")}\n}}";
        }

        /// <summary>
        /// Reads file text into this block.
        /// </summary>
        /// <param name="content">Text of the block content.</param>
        internal void Parse(string content)
        {
            foreach (var statement in SplitStatements(content))
            {
                var name = statement.Split(new[] { ' ', '\t', '=', '{' }, 2)[0];
                var element = m_DefaultElements.FirstOrDefault(e =>
                    e is BaseProperty property ? property.GetName() == name : e is BaseBlock block && block.GetName() == name);

                if (element is BaseBlock defaultBlock && statement.EndsWith("}"))
                {
                    var start = statement.IndexOf('{') + 1;
                    defaultBlock.Parse(statement.Substring(start, statement.Length - start - 1));
                }
                else if (element is BaseProperty defaultProperty)
                {
                    defaultProperty.SetRaw(statement.Substring(name.Length).Trim().TrimStart('=').Trim());
                }
                else if ((element = SetCustomElementIfSupported(statement)) == null)
                {
                    element = new Element(statement);
                    AddElement(element);
                }

                if (!m_FileOrder.Contains(element.GetID()))
                    m_FileOrder.Add(element.GetID());
            }
        }

        /// <summary>
        /// Splits text into trimmed statements: single lines, or whole blocks from a line that opens a brace to the
        /// line that closes it.
        /// </summary>
        private static IEnumerable<string> SplitStatements(string content)
        {
            var statement = new List<string>();
            var depth = 0;
            foreach (var rawLine in content.Split('\n'))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 && depth == 0)
                    continue;
                statement.Add(line);
                depth += line.Count(c => c == '{') - line.Count(c => c == '}');
                if (depth > 0)
                    continue;
                yield return string.Join("\n", statement);
                statement.Clear();
                depth = 0;
            }

            if (statement.Count > 0)
                yield return string.Join("\n", statement);
        }
    }
}
