/*
 * Collects the bomb sequences that make up one event, in a list that starts empty.
 */
using System.Collections.Generic;

using GameScene.Data.Board.Interface;

namespace GameScene.Data.Board
{
    public class EventSequence
    {
        public EventSequence()
        {
            BombSequenceListInEvent = new List<IBombSequence>();
        }


        public List<IBombSequence> BombSequenceListInEvent { get; set; }
    }
}
