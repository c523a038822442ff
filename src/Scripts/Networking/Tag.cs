namespace Scripts.Networking
{
    /// <summary>
    /// Specify what kind of information the client sent to the server or the server sent to the client(s).
    /// You can add more of them on top of the prefedined, but many of them will make the user fetch lots of
    /// unnecessary packets; this would increase the already lousy bandwidth level of the user.
    /// </summary>
    public enum Tag
    {
        /// Sent by the client to the server to calculate the ping of the client.
        ClientPing = 0,
        /// Sent by the client to the server to setup the name that will be displayed by all other clients.
        SetPlayerName,

        /// Sent by the server to all clients to tell them to spawn a player.
        SpawnPlayer,
        /// Sent by the server to all clients to update a player's position and state.
        MovePlayer,
        /// Sent by the server to all clients to despawn a player.
        DespawnPlayer,

        /// Sent by the server to all clients to tell them to spawn an enemy.
        SpawnEnemy,
        /// Sent by the server to all clients to update an enemy's position and state.
        MoveEnemy,
        /// Sent by the server to all clients to despawn an enemy.
        DespawnEnemy,

		/// Sent by the server to all clients to tell them to spawn a player effect.
		SpawnPlayerEffect,
		/// Sent by the server to all clients to update a player effect's position and state.
		MovePlayerEffect,
		/// Sent by the server to all clients to despawn a player effect.
		DespawnPlayerEffect,

		/// Sent by the server to all clients to tell them to spawn an enemy effect.
		SpawnEnemyEffect,
		/// Sent by the server to all clients to update an enemy effect's position and state.
		MoveEnemyEffect,
		/// Sent by the server to all clients to despawn an enemy effect.
		DespawnEnemyEffect,

        /// Sent by the server to all clients to tell them to spawn an enemy's combat text.
        SpawnEnemyCombatText,
        /// Sent by the server to all clients to tell them to spawn a player's combat text.
        SpawnPlayerCombatText,

        /// Sent by the server to all clients to tell them to update a player's health.
        UpdatePlayerHealth,
        /// Sent by the server to all clients to tell them to update an enemy's health.
        UpdateEnemyHealth,

        /// Sent by the server to a client to tell them the name of player that they requested.
        SendPlayerName,

        /// Sent by the client to the server to ask the name of a player.
        RequestPlayerName,

        /// Sent by the server to all clients to personally update the name of a player.
        UpdatePlayerName,
        /// Sent by the server to all clients to personally update the name of an enemy.
        UpdateEnemyName,

        /// Sent by the client to the server to use an ability at a point on the ground.
        UsePlayerAbility
    }
}
