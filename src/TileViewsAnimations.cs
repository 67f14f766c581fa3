/*
 * Wraps single view calls as animation sequencer steps. Each class overrides Execute to call one
 * method on its target and pass back the float that method returns. Rotate, energize, deenergize
 * and hint steps act on tile views; show, hide and win steps act on connection views. The
 * remaining steps run win effects on the background, the level and destination tiles, or play a
 * teleport sound.
 */
using TapFramework.Utils.AnimationSequencer;
using UnityEngine;

public class RotateAnimation : BaseAnimation<TileView>
{
    protected override float Execute(TileView target)
    {
        return target.ApplyRotation(true);
    }
}

public class EnergizeAnimation : BaseAnimation<TileView>
{
    float delay;
    
    /// <summary>
    /// Stored and passed to Energize with animate set to true; defaults to 0.
    /// </summary>
    public EnergizeAnimation(float delay = 0)
    {       
        this.delay = delay;
    }

    protected override float Execute(TileView target)
    {
        return target.Energize(delay, true);
    }
}

public class DeenergizeAnimation : BaseAnimation<TileView>
{
    protected override float Execute(TileView target)
    {
        return target.Deenergize();
    }
}

public class ConnectionEnergizeAnimation : BaseAnimation<ConnectionView>
{
    protected override float Execute(ConnectionView target)
    {
        // Animated Show returns a growth time of CONNECTION_ANIMATION_DURATION per unit of length
        // still to grow.
        return target.Show(true);
    }
}

public class ConnectionDeenergizeAnimation : BaseAnimation<ConnectionView>
{
    protected override float Execute(ConnectionView target)
    {
        // Hide returns 0 and fades only views that have already been deactivated.
        return target.Hide();
    }
}

public class ConnectionWinAnimation : BaseAnimation<ConnectionView>
{
    protected override float Execute(ConnectionView target)
    {
        // Passes back CONNECTION_WIN_REPORTED_DURATION, not the length of the width tweens.
        return target.AnimateWin();
    }
}

public class FlashWinAnimation : BaseAnimation<GameplayBackground>
{
    protected override float Execute(GameplayBackground target)
    {
        return target.AnimateWin();
    }
}

public class ShakeWinAnimation : BaseAnimation<LevelView>
{
    protected override float Execute(LevelView target)
    {
        return target.AnimateWin();
    }
}

public class DestinationWinAnimation : BaseAnimation<DestinationTileView>
{
    protected override float Execute(DestinationTileView target)
    {
        return target.AnimateWin();
    }
}

public class HintAnimation : BaseAnimation<TileView>
{
    protected override float Execute(TileView target)
    {
        return target.AnimateHint();
    }
}

public class TeleportSoundAnimation : BaseAnimation<TeleportTileView>
{
    protected override float Execute(TeleportTileView target)
    {
        return target.PlaySound();
    }
}
