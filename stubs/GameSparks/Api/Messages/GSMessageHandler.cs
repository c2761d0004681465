// Stands in for GameSparks' GameSparks.Api.Messages.GSMessageHandler: the catch-all listener.
using System;

namespace GameSparks.Api.Messages
{
    public static class GSMessageHandler
    {
        /// <summary>
        /// Gets every message the server pushes; the stand-in server pushes none, since each
        /// needs a second player.
        /// </summary>
        public static Action<GSMessage> _AllMessages;
    }
}
