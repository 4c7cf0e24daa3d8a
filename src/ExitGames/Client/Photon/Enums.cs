#pragma warning disable 1591

namespace ExitGames.Client.Photon
{
    using System;

    /// <summary>Type of a property/custom data</summary>
    [Flags]
    public enum PropertyTypeFlag : byte
    {
        /// <summary>Type must be defined (not None)</summary>
        None = 0,

        /// <summary>Game Properties</summary>
        Game = 1,

        /// <summary>Actor (player) Properties</summary>
        Actor = 2,

        /// <summary>Both game and player properties</summary>
        GameAndActor = Game | Actor,
    }

    /// <summary>
    /// Defines target group of players to send event to.
    /// </summary>
    public enum ReceiverGroup : byte
    {
        /// <summary>All in room except the sender.</summary>
        Others,
        
        /// <summary>All players in room.</summary>
        All,
        
        /// <summary>The Master Client player of the room.</summary>
        MasterClient
    }
}
