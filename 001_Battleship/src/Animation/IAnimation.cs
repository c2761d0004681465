using System;

namespace Battleship.Animation
{
    /// <summary>
    /// An animation that is started with its own arguments and calls back when it is over.
    /// </summary>
    public interface IAnimation
    {
        void Play(Action callback, params object[] args);
    }
}
