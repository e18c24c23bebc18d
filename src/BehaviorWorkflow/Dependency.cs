/*
 * Base for workflow dependencies. Every hook is empty so subclasses override only what they need,
 * except OnExit, which calls ProcessEnter; an override of OnExit calls base to keep that.
 */
namespace BehaviorWorkflow
{
    /**
        【工作流模块】 - 依赖 完成才可以进入节点 
        当Setup触发时，依赖对象将提前开始执行工作流

        示例：
        1. 等待关键点的前置条件，后续工作流才可以继续推进 例如：等待玩家进入战车，点击确认按钮后，关键点的工作流才可以继续执行
        2. 等待玩家移动到达某一位置，引发一系列行为
    */
    public abstract class Dependency : Node
    {
        protected override void OnSetup() { }
        protected override void OnEnter() { }
        protected override void OnPause() { }
        protected override void OnResume() { }
        protected override void OnExit() { ProcessEnter(); }
        protected override void OnClear() { }
    }
}
