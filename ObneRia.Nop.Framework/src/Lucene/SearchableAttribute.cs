using System;

namespace ObneRia.Nop.Framework.Lucene.AttributeMarkers
{
    /// <summary>
    /// The property is indexed as text that searches look in.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SearchableAttribute : Attribute
    {
    }
}

namespace ObneRia.Nop.Framework.FieldAttributes
{
    /// <summary>
    /// The property holds markup: its tags are left out of the indexed text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class HasHtmlAttribute : Attribute
    {
    }
}
