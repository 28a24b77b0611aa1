using System.Collections.Generic;

namespace RhythmDestruction_Windows.Source.Menu
{
    /// <summary>
    /// A menu option with a label, the list of values it can show and the index of the
    /// current one.
    /// </summary>
    class OptionToggle
    {
        public string label;
        public int currentToggle;
        public List<string> options;
    }
}
