// Stand-in for the behaviour-tree library that BT_Manager_Dimer builds on, which no registry here
// serves: written from that caller alone, with only the members it calls.
using System;
using System.Collections.Generic;
using System.Linq;
using CleverCrow.Fluid.BTs.Tasks;
using UnityEngine;

namespace CleverCrow.Fluid.BTs.Tasks
{
    public enum TaskStatus
    {
        Success,
        Failure
    }
}

namespace CleverCrow.Fluid.BTs.Trees
{
    public class BehaviorTree
    {
        private readonly Func<TaskStatus> root;

        internal BehaviorTree(Func<TaskStatus> root)
        {
            this.root = root;
        }

        public void Tick()
        {
            root();
        }
    }

    /// <summary>
    /// Parallel ticks every child; Sequence stops at the first child that fails, Selector at the
    /// first that succeeds. End closes the innermost open composite.
    /// </summary>
    public class BehaviorTreeBuilder
    {
        private readonly Stack<List<Func<TaskStatus>>> open = new Stack<List<Func<TaskStatus>>>();
        private Func<TaskStatus> root;

        public BehaviorTreeBuilder(GameObject owner)
        {
        }

        public BehaviorTreeBuilder Parallel(string name) =>
            Composite(children => children.Select(child => child()).ToList().Contains(TaskStatus.Failure));

        public BehaviorTreeBuilder Sequence(string name) =>
            Composite(children => !children.All(child => child() == TaskStatus.Success));

        public BehaviorTreeBuilder Selector(string name) =>
            Composite(children => !children.Any(child => child() == TaskStatus.Success));

        public BehaviorTreeBuilder Condition(string name, Func<bool> check) =>
            Add(() => check() ? TaskStatus.Success : TaskStatus.Failure);

        public BehaviorTreeBuilder Do(string name, Func<TaskStatus> action) => Add(action);

        public BehaviorTreeBuilder End()
        {
            open.Pop();
            return this;
        }

        public BehaviorTree Build() => new BehaviorTree(root);

        private BehaviorTreeBuilder Composite(Func<List<Func<TaskStatus>>, bool> fails)
        {
            List<Func<TaskStatus>> children = new List<Func<TaskStatus>>();
            Add(() => fails(children) ? TaskStatus.Failure : TaskStatus.Success);
            open.Push(children);
            return this;
        }

        private BehaviorTreeBuilder Add(Func<TaskStatus> task)
        {
            if (open.Count == 0)
            {
                root = task;
            }
            else
            {
                open.Peek().Add(task);
            }
            return this;
        }
    }
}
