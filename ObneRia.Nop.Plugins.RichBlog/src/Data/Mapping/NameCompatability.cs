/*
 * Tells the data layer which table name each rich blog entity maps to; these names must match the
 * ones the schema migration creates. Each access builds a fresh dictionary, and ColumnName
 * supplies no column renames.
 */
using System;
using System.Collections.Generic;
using FluentMigrator.Expressions;
using Nop.Data.Mapping;
using ObneRia.Nop.Plugins.RichBlog.Domain;

namespace ObneRia.Nop.Plugins.RichBlog.Data.Mapping
{
    public class NameCompatability : INameCompatibility
    {
        public Dictionary<Type, string> TableNames { get => new Dictionary<Type, string>()
        {
            { typeof(RichBlogPost), "SS_RB_Post" },
            { typeof(RichBlogRelatedBlog), "SS_RB_RelatedBlog" },
            { typeof(RichBlogCategory), "SS_RB_Category" },
            { typeof(RichBlogPostCategoryMapping), "SS_RB_RichBlogPostCategoryMapping" },
        }; }

        public Dictionary<(Type, string), string> ColumnName { get => new Dictionary<(Type, string), string>(); }
    }
}
