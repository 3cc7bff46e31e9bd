// Stand-in for the dungeon-generation extension's ActionList: named callbacks, the temporary ones dropped after a call.
using System;
using System.Collections.Generic;

namespace DunGenPlus.Generation
{
    public class ActionList
    {
        private readonly List<(string name, Action action)> actions = new List<(string, Action)>();
        private readonly List<(string name, Action action)> temporaryActions = new List<(string, Action)>();

        public void AddEvent(string name, Action action) => actions.Add((name, action));
        public void AddTemporaryEvent(string name, Action action) => temporaryActions.Add((name, action));

        public void Call()
        {
            var temporary = temporaryActions.ToArray();
            temporaryActions.Clear();
            foreach (var (_, action) in actions.ToArray()) action();
            foreach (var (_, action) in temporary) action();
        }
    }
}
