/*
 * Gives Simon Says actions a default listener: completed resets on OnAwake, and both OnUpdate and
 * OnEnd report it.
 */
namespace Alnolin.FootballEntity.SimonSays
{
    public class ActionListenerBase : IActionListener
    {
        public bool completed = false;
        public virtual bool debugAction => false;

        public virtual void OnAwake(SSActionInfo info, FootballAI entity)
        {
            completed = false;
        }

        /// <summary>
        /// Subclasses that treat completed as a failure invert this result.
        /// </summary>
        public virtual bool OnEnd(SSActionInfo info, FootballAI entity) => completed;

        public virtual void OnStart(SSActionInfo info, FootballAI entity) { }

        public virtual bool OnUpdate(SSActionInfo info, FootballAI entity) => completed;

        public virtual bool OnValidate(SSActionInfo info, FootballAI entity) => true;
    }
}
