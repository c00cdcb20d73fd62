/*
 * Tree node holding a value, a link to its parent and a list of its children; Tree keeps both
 * links in step.
 */
using System.Collections.Generic;
using Nop.Core;

namespace ObneRia.Nop.Services.Helpers
{
    public class TreeNode<T>
    {
        public TreeNode(T value)
        {
            Value = value;

            ChildNodes = new List<TreeNode<T>>();
        }

        public List<TreeNode<T>> ChildNodes { get; set; }

        public TreeNode<T> ParentNode { get; set; }

        public T Value { get; set; }
    }
}
