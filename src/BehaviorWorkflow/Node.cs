/*
 * Runs a tree of workflow nodes through the states idle, ready, running, completed or cleared,
 * with pause in between. ProcessSetup moves idle nodes to ready. ProcessEnter starts ready nodes
 * that have no preDependency. Each ProcessUpdate checks interrupts, finishes running nodes whose
 * OnUpdate returns true, starts ready nodes whose preDependency reports all children done, then
 * recurses into sub-nodes. Pause, Resume and Clear reach children before the node itself, and
 * subclasses supply behavior through the abstract On* hooks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorWorkflow
{
    public enum State
    {
        idle,       //空闲
        ready,      //就绪
        running,    //运行
        pause,      //暂停
        /// <summary>
        /// completed and cleared both end a node: Clear leaves a completed node as it is, and
        /// IsAllChildrenCompleted counts either one as done.
        /// </summary>
        completed,  //完成
        cleared,    //已释放
    }

    public abstract class Node : MonoBehaviour
    {
        public enum InterruptType
        {
            any,        //任意中断
            all,        //全部中断
        }
        [Header("中断")]
        [Tooltip("此节点连接的节点[完成]后将中断此节点的运行并更改此节点为完成状态")]
        public List<Dependency> interrupts;
        [Tooltip("中断类型 any/all(任意/所有)节点完成将中断")]
        public InterruptType interruptType;
        [Header("前置依赖")]
        [Tooltip("若存在前置依赖,那么前置依赖完成后才会激活此依赖")]
        public Dependency preDependency;
        /// <summary>
        /// AddNode does not filter duplicates, so a node added twice is visited twice on each pass.
        /// </summary>
        List<Node> mSubNodes = new List<Node>();
        public State state { get; private set; }
        public int subNodeCount => mSubNodes.Count;
        public void AddNode(Node node)
        {
            mSubNodes.Add(node);
        }

        /// <summary>
        /// OnClear fires at most once, because a cleared or completed node keeps its state.
        /// </summary>
        public void Clear()
        {
            foreach (var x in mSubNodes)
                x.Clear();
            if (state != State.cleared && state != State.completed)
            {
                state = State.cleared;
                OnClear();
            }
        }
        public void Pause()
        {
            foreach (var x in mSubNodes)
                x.Pause();
            if (state == State.running)
            {
                state = State.pause;
                OnPause();
            }
        }
        public void Resume()
        {
            foreach (var x in mSubNodes)
                x.Resume();
            if (state == State.pause)
            {
                state = State.running;
                OnResume();
            }
        }
        public void ProcessUpdate(float deltaTime)
        {
            // An interrupted node is cleared together with its subtree, so the running and ready
            // checks below skip it on this frame.
            if (InterruptTest())
                Clear();

            // The state becomes completed before OnExit runs, so a Clear called from OnExit leaves
            // this node's state alone and only reaches its children.
            if (state == State.running && OnUpdate(deltaTime))
            {
                state = State.completed;
                OnExit();
            }

            // This runs after the update check, so a node started here gets its first OnUpdate on
            // the next frame.
            if(state == State.ready && preDependency != null && preDependency.IsAllChildrenCompleted())
            {
                state = State.running;
                OnEnter();
            }

            // Children update after their parent, so a parent cleared above has already cleared
            // them.
            foreach (var x in mSubNodes)
                x.ProcessUpdate(deltaTime);

        }
        /// <summary>
        /// Recurses through the whole subtree, and a node with no children returns true. For
        /// example, a completed child whose own child is still running makes the result false.
        /// </summary>
        public bool IsAllChildrenCompleted()
        {
            foreach (var x in mSubNodes)
            {
                if ((x.state != State.completed && x.state != State.cleared) || !x.IsAllChildrenCompleted())
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Each idle node becomes ready and calls OnSetup once, and the walk reaches every level of
        /// the subtree.
        /// </summary>
        protected void ProcessSetup()
        {
            if (state == State.idle)
            {
                state = State.ready;
                OnSetup();
            }
            foreach (var x in mSubNodes)
                x.ProcessSetup();
        }
        protected void State2Enter(Node node)
        {
            //将节点状态推动到开始阶段 前置依赖为Null
            if (node.state == State.ready && node.preDependency == null)
            {
                node.state = State.running;
                node.OnEnter();
            }
        }
        /// <summary>
        /// Only this node and its direct children are started here; deeper ready nodes with no
        /// preDependency are not started.
        /// </summary>
        protected void ProcessEnter()
        {
            State2Enter(this);
            foreach (var x in mSubNodes)
                State2Enter(x);
        }
        /// <summary>
        /// With any, the first completed entry returns true; with all, the first entry that is not
        /// completed returns false, and true comes back only when every entry is completed.
        /// </summary>
        private bool InterruptTest()
        {
            if (interrupts != null && interrupts.Count > 0)
            {
                switch (interruptType)
                {
                    case InterruptType.any:
                        for (int i = 0, size = interrupts.Count; i < size; i++)
                        {
                            var dependency = interrupts[i];
                            //有一个依赖完成则中断
                            if (dependency.state == State.completed)
                                return true;
                        }
                        break;
                    case InterruptType.all:
                        for (int i = 0, size = interrupts.Count; i < size; i++)
                        {
                            var dependency = interrupts[i];
                            if (dependency.state != State.completed)
                            {
                                //发现依赖没有完成则不再检查后面的依赖
                                return false;
                            }
                        }
                        return true;
                }
            }
            return false;
        }
        protected abstract void OnSetup();
        protected abstract void OnEnter();
        protected abstract bool OnUpdate(float deltaTime);
        protected abstract void OnPause();
        protected abstract void OnResume();
        protected abstract void OnExit();
        protected abstract void OnClear();
    }
}
