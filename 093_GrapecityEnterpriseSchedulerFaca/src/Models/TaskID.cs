/*
 * Represents a hierarchical task identifier as a linked chain of segments, where each segment
 * points to its parent. It converts to and from a '!'-separated string ordered from the root
 * first. The / operator and CreateSubTaskID add child segments, and new segments from CreateNew or
 * CreateSubTaskID are GUID strings. Two IDs are equal when walking both parent chains finds the
 * same segments in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grapecity.Enterprise.Scheduler.Facade.Models
{
    public sealed class TaskID : IEquatable<TaskID>
    {
        TaskID _parent; //parent of this ID
        string _id;

        internal TaskID()
        {
        }

        TaskID(string id) : this(null, id)
        {

        }

        TaskID(TaskID parent, string id)
        {
            _parent = parent;
            _id = id;
        }

        public TaskID Parent { get => _parent; set => _parent = value; }
        public string ID { get => _id; set => _id = value; }


        /// <summary>
        /// Segments are gathered from this node up to the root and then reversed, so a child "b"
        /// under root "a" gives "a!b".
        /// </summary>
        public static implicit operator string(TaskID taskID)
        {
            List<string> ids = new List<string>();
            ids.Add(taskID._id);
            var parent = taskID._parent;
            while (parent != null)
            {
                ids.Add(parent._id);
                parent = parent._parent;
            }

            return string.Join('!', ids.AsEnumerable().Reverse());
        }

        /// <summary>
        /// Splits on '!' and rebuilds the chain left to right, with each segment becoming the
        /// parent of the next, so "a!b" yields ID "b" whose parent is "a".
        /// </summary>
        public static implicit operator TaskID(string id)
        {
            var ids = id.Split('!');
            TaskID result = null;
            for (int i = 0; i < ids.Length; i++)
            {
                if (result == null)
                {
                    result = new TaskID(ids[i]);
                }
                else
                {
                    result = new TaskID(result, ids[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// The new child holds this instance itself as its parent, so the chain is shared rather
        /// than copied.
        /// </summary>
        public static TaskID operator /(TaskID taskId, string id)
        {
            return new TaskID(taskId, id);
        }


        /// <summary>
        /// object.Equals settles the cases where either side is null before it calls the override,
        /// so this operator does not recurse into itself.
        /// </summary>
        public static bool operator ==(TaskID left, TaskID right) => Equals(left, right);

        public static bool operator !=(TaskID left, TaskID right) => !Equals(left, right);

        public bool Equals(TaskID other)
        {

            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Walks both chains in step. They are equal only if every segment matches and both
            // reach the root together, or they meet at a shared ancestor instance. For example,
            // "a!b" compared with "b" fails when one parent is null.
            TaskID left = this;
            TaskID right = other;
            while (true)
            {
                if (ReferenceEquals(left, right))
                {
                    return true;
                }

                if (left == null || right == null)
                {
                    return false;
                }

                if (left._id != right._id)
                {
                    break;
                }

                left = left._parent;
                right = right._parent;
            }

            return false;
        }

        public static TaskID CreateNew()
        {
            return new TaskID(Guid.NewGuid().ToString());
        }

        public TaskID CreateSubTaskID()
        {
            return new TaskID(this, Guid.NewGuid().ToString());
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TaskID);
        }

        /// <summary>
        /// Mixes in this segment first and then each ancestor from leaf to root. This follows the
        /// order Equals uses, so equal chains produce equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 ^ _id.GetHashCode();
                var parent = _parent;
                while (parent != null)
                {
                    hash = hash * 23 ^ parent._id.GetHashCode();
                    parent = parent._parent;
                }
                return hash;
            }
        }

        public override string ToString()
        {
            // Returns the result of the implicit string conversion, which is the '!'-joined path.
            return this;
        }
    }

}
