/*
 * Declares a Battleship class with only an empty parameterless constructor.
 */
using UnityEngine;




namespace Battleship
{
    public class FeedbackActionMessage
    {
        public FeedbackActionMessage()
        {

        }
    }
}
