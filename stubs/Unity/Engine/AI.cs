// Stand-in for the Unity engine's navigation components (UnityEngine.AI: NavMeshAgent, NavMeshObstacle): there is no baked mesh,
// so an enabled agent walks straight to its destination at its speed, a step each frame; an obstacle only holds its state.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> walking = new List<NavMeshAgent>();
        static bool hooked;

        Vector3 destinationField;
        bool hasDestination;

        public float speed { get; set; } = 3.5f;

        public Vector3 destination
        {
            get { return hasDestination ? destinationField : transform.position; }
            set { SetDestination(value); }
        }

        public bool SetDestination(Vector3 target)
        {
            destinationField = target;
            hasDestination = true;
            if (!walking.Contains(this)) walking.Add(this);
            if (!hooked)
            {
                hooked = true;
                EngineLoop.FrameUpdate += Step;
            }
            return true;
        }

        static void Step()
        {
            foreach (var agent in walking.ToArray())
            {
                if (agent == null) { walking.Remove(agent); continue; }
                if (!agent.isActiveAndEnabled) continue;
                var t = agent.transform;
                t.position = Vector3.MoveTowards(t.position, agent.destinationField, agent.speed * Time.deltaTime);
                if (t.position == agent.destinationField) walking.Remove(agent);
            }
            if (walking.Count == 0)
            {
                hooked = false;
                EngineLoop.FrameUpdate -= Step;
            }
        }
    }

    public class NavMeshObstacle : Behaviour
    {
    }
}
