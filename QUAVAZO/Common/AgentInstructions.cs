/*
 * Groups four SingleOrList text settings: goal, instructions, constraints and defaults.
 */
namespace QUAVAZO.Common
{
    public class AgentInstructions
    {
        public QUAVAZO.Common.SingleOrList Goal { get; set; }
        public QUAVAZO.Common.SingleOrList Instructions { get; set; }
        public QUAVAZO.Common.SingleOrList Constraints { get; set; }
        public QUAVAZO.Common.SingleOrList Defaults { get; set; }
    }
}
