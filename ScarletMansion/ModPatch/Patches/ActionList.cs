/*
 * Holds named handlers in the order they were added and calls each one with the same value. An
 * exception from one handler is logged under its name and does not stop the handlers after it.
 */
using System;
using System.Collections.Generic;

namespace ScarletMansion.ModPatch.Patches
{
    public class ActionList<T>
    {
        private readonly List<(string name, Action<T> action)> actions = new List<(string, Action<T>)>();

        public void AddEvent(string name, Action<T> action) => actions.Add((name, action));

        public void Call(T value)
        {
            foreach (var (name, action) in actions)
            {
                try
                {
                    action(value);
                }
                catch (Exception e)
                {
                    Plugin.logger.LogError($"Error with event {name}: {e}");
                }
            }
        }
    }
}
