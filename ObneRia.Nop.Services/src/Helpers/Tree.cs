/*
 * Keeps a rooted tree of values, in which Add links a child value under a parent value. Depending
 * on which of the two values Search already finds, Add creates, inserts or moves nodes. Search
 * walks the tree breadth first from the root and compares values with Equals. IsDescendantOrSelf
 * guards moves against cycles.
 */
using System;
using System.Collections.Generic;

namespace ObneRia.Nop.Services.Helpers
{
    public class Tree<T>
    {
        private readonly TreeNode<T> _root;

        public Tree(T root)
        {
            _root = new TreeNode<T>(root);
        }

        public void Add(T childValue, T parentValue)
        {
            var childNode = Search(childValue);
            var parentNode = Search(parentValue);

            if (parentNode != null && childNode == null)
            {
                var childTreeNode = new TreeNode<T>(childValue);
                childTreeNode.ParentNode = parentNode;
                parentNode.ChildNodes.Add(childTreeNode);
            }
            else if (parentNode == null && childNode != null)
            {
                // The root cannot be given a parent, so the call is ignored.
                if (ReferenceEquals(childNode, _root))
                {
                    return;
                }
                // The new parent is spliced in between the child and its old parent: with root R
                // over A, Add(A, P) gives R over P over A.
                var parentTreeNode = new TreeNode<T>(parentValue);

                parentTreeNode.ParentNode = childNode.ParentNode;
                if (parentTreeNode.ParentNode == null)
                {
                    parentTreeNode.ParentNode = _root;
                }
                parentTreeNode.ParentNode.ChildNodes.Add(parentTreeNode);

                if (childNode.ParentNode != null)
                {
                    childNode.ParentNode.ChildNodes.Remove(childNode);
                }

                childNode.ParentNode = parentTreeNode;
                parentTreeNode.ChildNodes.Add(childNode);

            }
            else if (parentNode != null && childNode != null)
            {
                // Moving a node under itself or one of its descendants would form a cycle. With R
                // over A over B, Add(A, B) is ignored.
                if (IsDescendantOrSelf(parentNode, childNode))
                {
                    return;
                }
                _root.ChildNodes.Remove(childNode);

                if (childNode.ParentNode != null)
                {
                    childNode.ParentNode.ChildNodes.Remove(childNode);
                }

                childNode.ParentNode = parentNode;
                parentNode.ChildNodes.Add(childNode);

            }
            else
            {
                // Neither value exists yet, so a new parent-child pair is hung directly under the
                // root.
                var childTreeNode = new TreeNode<T>(childValue);
                var parentTreeNode = new TreeNode<T>(parentValue);

                childTreeNode.ParentNode = parentTreeNode;
                parentTreeNode.ChildNodes.Add(childTreeNode);

                parentTreeNode.ParentNode = _root;
                _root.ChildNodes.Add(parentTreeNode);
            }
        }

        public TreeNode<T> Search(T value)
        {
            var queue = new Queue<TreeNode<T>>();

            queue.Enqueue(_root);

            while (queue.Count != 0)
            {
                var current = queue.Dequeue();
                // Because the search is breadth first, a value stored more than once returns the
                // copy nearest the root.
                if (current.Value.Equals(value))
                {
                    return current;
                }

                foreach (var node in current.ChildNodes)
                {
                    queue.Enqueue(node);
                }
            }

            return null;
        }

        public TreeNode<T> GetRoot()
        {
            return _root;
        }

        private static bool IsDescendantOrSelf(TreeNode<T> node, TreeNode<T> ancestor)
        {
            // Walks up the ParentNode chain from node, so the check costs the node's depth.
            for (var current = node; current != null; current = current.ParentNode)
            {
                if (ReferenceEquals(current, ancestor))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
