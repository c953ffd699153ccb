/*
 * Mine factory with TypeName "MineFactory". Both constructors first run the base parameterless
 * constructor, so the message queue exists.
 */
namespace GameScene.Data.GameObject.MineFactory
{
    public class MineFactory : GenericMineFactory
    {
        
        public MineFactory()
        {
            this.TypeName = "MineFactory";
        }

        public MineFactory(string mineFactoryName, int number)
        {
            this.TypeName = "MineFactory";
            this.MineFactoryName = mineFactoryName;
            this.MineFactoryNumber = number;
        }
    }
}
