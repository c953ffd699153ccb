/*
 * Describes one kind of board object by category, name and symbol. ObjectType lists the six
 * categories.
 */
namespace GameScene.Data
{
    public class BoardObjectType
    {
        public BoardObjectType()
        {
        }

        public ObjectType DataType { get; set; }

        public string Name { get; set; }

        public string Symbol { get; set; }




        public enum ObjectType
        {
            Tile,
            Cube,
            Obstacle,
            Portal,
            Teleport,
            MineFactory
        }
    }
}
