/*
 * Routes an incoming server message to the manager that owns its kind of object by reading the
 * message tag. Player, enemy and effect messages each go to their own singleton manager. Start
 * stops the application when no network client singleton exists.
 */
using Scripts.Networking;
using DarkRift;
using DarkRift.Client;
using DarkRift.Client.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MessageHandler : MonoSingleton<MessageHandler>
{
    void Start()
    {
        // Ensure we have a client object to use.
        if (MonoSingleton<UnityClient>.Instance == null)
        {
            Debug.LogError("Client unassigned in EnemySpawner.");
            Application.Quit();
        }
    }

    void MessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Tag tag = (Tag)e.GetMessage().Tag;

        switch(tag)
        {
            case Tag.ClientPing:
            case Tag.SpawnPlayer:
            case Tag.MovePlayer:
            case Tag.DespawnPlayer:
            case Tag.SpawnPlayerCombatText:
            case Tag.UpdatePlayerName:
                // The tag is passed in the sender argument. The shown ParseMessage methods ignore
                // that argument and read the tag from the message again, and tags not listed here
                // are dropped.
                NetworkPlayerManager.Instance.ParseMessage(tag, e);
                break;
            case Tag.SpawnEnemy:
            case Tag.MoveEnemy:
            case Tag.DespawnEnemy:
            case Tag.SpawnEnemyCombatText:
                NetworkEnemyManager.Instance.ParseMessage(tag, e);
                break;
            case Tag.SpawnEnemyEffect:
            case Tag.DespawnEnemyEffect:
            case Tag.SpawnPlayerEffect:
            case Tag.DespawnPlayerEffect:
                NetworkEffectManager.Instance.ParseMessage(tag, e);
                break;
        }
    }
}
