// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System;
using TaleWorlds.Localization;

namespace TaleWorlds.MountAndBlade
{
    public class InitialStateOption
    {
        private readonly Action _action;
        private readonly Func<(bool, TextObject)> _isDisabledAndReason;

        public InitialStateOption(string id, TextObject name, int orderIndex, Action action, Func<(bool, TextObject)> isDisabledAndReason)
        {
            Id = id;
            Name = name;
            OrderIndex = orderIndex;
            _action = action;
            _isDisabledAndReason = isDisabledAndReason;
        }

        public string Id { get; }

        public TextObject Name { get; }

        public int OrderIndex { get; }

        public (bool, TextObject) IsDisabledAndReason()
        {
            return _isDisabledAndReason != null ? _isDisabledAndReason() : (false, null);
        }

        public void DoAction()
        {
            _action?.Invoke();
        }
    }
}
