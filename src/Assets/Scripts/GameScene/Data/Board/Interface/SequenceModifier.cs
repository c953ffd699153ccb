/*
 * Holds only the Operator choice that bomb sequences apply in UpdateModifierStep.
 */
namespace GameScene.Data.Board.Interface
{
    public class SequenceModifier
    {
        public enum Operator
        {
            Plus,
            Multiply
        }

        public SequenceModifier()
        {
        }
    }
}
