using GameScene.Data.GameObject.Cubes;

namespace GameScene.Utils.Board
{
    public class PairCubes
    {
        private GenericCube first;
        private GenericCube second;

        public PairCubes(GenericCube first, GenericCube second)
        {
            this.first = first;
            this.second = second;
        }

        public GenericCube GetFirstCube() { return first; }
        public GenericCube GetSecondCube() { return second; }

        public bool IsDuplicated(GenericCube a, GenericCube b)
        {
            return (first == a && second == b) || (first == b && second == a);
        }
    }
}
