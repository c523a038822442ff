/// <summary>
/// This enum contains the current effect presets. These presets will make it easier to spawn more complex effects in an easier way.
/// </summary>
public enum EffectPreset
{
    // The slash preset. A rhombus that will disappear after a short time. No player will be able to be hitted this attack more than once.
    Slash,
    // The fireball preset. The fireball will lose velocity exponentially. After a short duration the fireball will disappear.
    Fireball,
    // The goblin slash preset. A horizontal rectangle that will make an attack froward and then disappear after a short duration.
    Goblin_Slash,
    // The ice spikes preset. A Small cone shape that will come out of the ground and disappear after a short duration.
    Ice_Spikes
}
