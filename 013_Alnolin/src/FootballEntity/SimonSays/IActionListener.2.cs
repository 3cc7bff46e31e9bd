namespace Alnolin.FootballEntity.SimonSays;

/// <summary>
/// Lifecycle of one order; OnValidate decides if it can be given now.
/// </summary>
public interface IActionListener
{
    void OnAwake(SSActionInfo info, FootballAI entity);
    void OnStart(SSActionInfo info, FootballAI entity);
    bool OnEnd(SSActionInfo info, FootballAI entity);
    bool OnUpdate(SSActionInfo info, FootballAI entity);
    bool OnValidate(SSActionInfo info, FootballAI entity);

    bool debugAction { get; }
}
