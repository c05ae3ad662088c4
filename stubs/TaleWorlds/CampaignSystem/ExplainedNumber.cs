// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
using System.Collections.Generic;
using TaleWorlds.Localization;

namespace TaleWorlds.CampaignSystem
{
    public struct ExplainedNumber
    {
        private float _sumOfFactors;
        private List<(string, float)> _lines;

        public ExplainedNumber(float baseNumber = 0f, bool includeDescriptions = false, TextObject baseText = null)
        {
            BaseNumber = baseNumber;
            _sumOfFactors = 0f;
            _lines = includeDescriptions ? new List<(string, float)> { (baseText?.ToString() ?? "Base", baseNumber) } : null;
        }

        public float BaseNumber { get; private set; }

        /// <summary>
        /// The result is not clamped here, unlike the game's ExplainedNumber, which keeps its
        /// result between a minimum and a maximum value.
        /// </summary>
        public float ResultNumber => BaseNumber + BaseNumber * _sumOfFactors;

        public IReadOnlyList<(string, float)> Lines => _lines ?? new List<(string, float)>();

        public void Add(float value, TextObject description = null, TextObject variable = null)
        {
            BaseNumber += value;
            _lines?.Add((description?.ToString() ?? "", value));
        }

        public void AddFactor(float value, TextObject description = null)
        {
            _sumOfFactors += value;
            _lines?.Add((description?.ToString() ?? "", value));
        }
    }
}
