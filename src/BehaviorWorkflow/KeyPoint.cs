/*
 * Builds the workflow tree from the transform hierarchy in Awake and registers with the runtime,
 * then runs setup in Start. Unity calls Start after Awake, so the tree is connected before
 * ProcessSetup.
 */
using UnityEngine;

namespace BehaviorWorkflow
{
    /** 【工作流模块】 - 工作流关键点 */
    public class KeyPoint : Trigger
    {
        void Awake()
        {
            ConnectNodes(transform);

            /** 添加到触发器列表 */
            Runtime.instance.AddTrigger(this);
        }

        void Start()
        {
            ProcessSetup();
        }

        /** *方法* - 递归连接Node节点 */
        void ConnectNodes(Transform rootTransform)
        {
            Node parent = rootTransform.GetComponent<Node>();

            for (int i = 0, imax = rootTransform.childCount; i < imax; i++)
            {
                Node child = rootTransform.GetChild(i).GetComponent<Node>();
                // A child without a Node is skipped together with its whole subtree, because
                // recursion only follows Node children.
                if (child != null)
                {
                    parent.AddNode(child);
                    ConnectNodes(child.transform);
                }
            }
        }
    }
}
