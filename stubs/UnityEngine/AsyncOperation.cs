// Stands in for Unity's UnityEngine.AsyncOperation (as LoadSceneAsync returns it).
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int m_SceneIndex = -1;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        public event Action<AsyncOperation> completed;

        internal void _Complete()
        {
            isDone = true;
            progress = 1f;
            if (completed != null)
            {
                completed(this);
            }
        }
    }
}
