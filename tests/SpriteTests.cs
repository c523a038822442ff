/*
 * Follows one enemy's sprite through idle and running states in different facings. It then checks
 * that the sprite faces the camera, that the name text scales with its distance from the camera,
 * and that combat text rises.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SpriteTests
{
    [Fact]
    public void EntitiesShowIdleOrRunSpritesByFacingAndBillboardsTurnToTheCamera()
    {
        using (Game game = Game.Connected())
        {
            game.ServerSays("SpawnEnemy i:5 f:66 f:64 f:0.5");
            EnemyObject enemy = NetworkEnemyManager.Instance.EnemyObjects[5];
            SpriteRenderer sprite = Game.ChildOf<SpriteRenderer>(enemy);
            // A fresh spawn shows the idle sprite facing right.
            Assert.StartsWith("goblin_grunt_idle_r_", sprite.sprite.name);

            Assert.True(game.Server.Send("MoveEnemy i:5 f:66 f:65"));
            // Two steps north sent back to back; after six frames the run sprite faces up.
            Assert.True(game.Server.Send("MoveEnemy i:5 f:66 f:66"));
            game.Frames(6);
            Assert.StartsWith("goblin_grunt_run_u_", sprite.sprite.name);
            // The movement heading is the last step, northward.
            Assert.True(enemy.MovementHeading.y > 0);
            Assert.Equal(0, enemy.MovementHeading.x, 4);
            // Forty frames after the moves end the sprite is idle again and keeps the up facing.
            game.Frames(40);
            Assert.StartsWith("goblin_grunt_idle_u_", sprite.sprite.name);

            Assert.True(game.Server.Send("MoveEnemy i:5 f:65 f:66"));
            // Two steps west switch to the run sprite facing left.
            Assert.True(game.Server.Send("MoveEnemy i:5 f:64 f:66"));
            game.Frames(6);
            Assert.StartsWith("goblin_grunt_run_l_", sprite.sprite.name);

            // Sprites lie parallel to the view; text grows with its distance from the camera.
            game.Frames(60);
            Transform camera = CameraOrbit.Instance.transform;
            // The euler angles are compared as formatted text, so differences below ToString's
            // precision don't count.
            Assert.Equal(camera.rotation.eulerAngles.ToString(), sprite.transform.rotation.eulerAngles.ToString());
            Transform namePlate = Game.ChildOf<TMPro.TextMeshProUGUI>(enemy).transform;
            // The name plate's scale is 0.085 times its distance from the camera's true position,
            // checked to three decimals.
            Assert.Equal(Vector3.Distance(CameraOrbit.Instance.TruePosition, namePlate.position) * 0.085f, namePlate.localScale.x, 3);

            game.ServerSays("SpawnEnemyCombatText i:5 i:0 i:3");
            Transform text = Object.FindObjectOfType<Assets.Scripts.CombatText>().transform;
            float height = text.position.y;
            game.Frames(20);
            // Combat text climbs more than 0.1 in twenty frames.
            Assert.True(text.position.y > height + 0.1f);
        }
    }
}
