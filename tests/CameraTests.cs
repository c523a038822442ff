/*
 * Drives the orbiting camera in a connected game with held keys and scroll steps. Most checks read
 * TruePosition and TrueRotation, the pose CameraOrbit.Instance is given, rather than its eased
 * transform.
 */
using UnityEngine;
using Xunit;

public class CameraTests
{
    [Fact]
    public void QAndETurnAboutThePlayerAndTheScrollWheelZoomsBetweenFourAndTwelve()
    {
        using (Game game = Game.Connected())
        {
            CameraOrbit orbit = CameraOrbit.Instance;
            Vector3 player = game.Own.transform.position;

            game.Frames(30, KeyCode.E);
            float turned = orbit.TrueRotation.eulerAngles.y;
            Assert.InRange(turned, 30, 180);
            Assert.Equal(8, Vector3.Distance(orbit.TruePosition, player), 3);
            // The heading equals the look direction from the camera to the player, so the camera
            // keeps facing the player as it circles.
            Assert.Equal(turned, Quaternion.LookRotation(player - orbit.TruePosition, Vector3.up).eulerAngles.y, 1);
            game.Frames(10, KeyCode.Q);
            Assert.InRange(orbit.TrueRotation.eulerAngles.y, 1, turned - 10);

            // From the distance of 8, one step up reaches the minimum 4 at once and a second step
            // stays there; three steps down reach the maximum 12.
            game.Scroll(1);
            Assert.Equal(4, Vector3.Distance(orbit.TruePosition, player), 3);
            game.Scroll(1);
            Assert.Equal(4, Vector3.Distance(orbit.TruePosition, player), 3);
            game.Scroll(-3);
            Assert.Equal(12, Vector3.Distance(orbit.TruePosition, player), 3);

            // The real camera eases toward the pose it is given.
            game.Frames(120);
            Assert.Equal(orbit.TruePosition.z, orbit.transform.position.z, 1);
        }
    }

    [Fact]
    public void SpaceFreesTheCameraAndTheMovementKeysFlyIt()
    {
        using (Game game = Game.Connected())
        {
            CameraOrbit orbit = CameraOrbit.Instance;
            game.Frames(1, KeyCode.Space);
            Assert.True(orbit.FreeCam);
            Vector3 start = orbit.TruePosition;
            Assert.Equal(new Vector3(64, 5.657f, 58.343f).ToString(), start.ToString());

            game.Frames(30, KeyCode.D);
            Assert.InRange(orbit.TruePosition.x - start.x, 7, 13);
            Assert.Equal(start.z, orbit.TruePosition.z);

            // Space again leaves free-cam; after one more frame the camera is back in orbit at
            // distance 8.
            game.Frames(1, KeyCode.Space);
            game.Frames(1);
            Assert.False(orbit.FreeCam);
            Assert.Equal(8, Vector3.Distance(orbit.TruePosition, game.Own.transform.position), 3);
        }
    }
}
