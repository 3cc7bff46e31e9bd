/*
 * Defines the lifecycle that SSActionInfo forwards to: OnAwake and OnStart prepare, OnUpdate and
 * OnEnd report results, and OnValidate backs IsValid.
 */
namespace Alnolin.FootballEntity.SimonSays
{
    public interface IActionListener
    {
        bool debugAction { get; }
        void OnAwake(SSActionInfo info, FootballAI entity);
        void OnStart(SSActionInfo info, FootballAI entity);
        bool OnEnd(SSActionInfo info, FootballAI entity);
        bool OnUpdate(SSActionInfo info, FootballAI entity);
        bool OnValidate(SSActionInfo info, FootballAI entity);
    }
}
