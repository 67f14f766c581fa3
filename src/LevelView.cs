/*
 * Builds the tile views for a level and turns each player move into one animation tree that the
 * shared AnimationSequencer plays. Initialize spawns a view per model tile, lights the current
 * laser paths without animation and stores that connection data as previousSetting. Each later
 * AnimatePlayerMove queues tile rotations, then the beams and tiles that went dark compared with
 * previousSetting, then the beams and tiles of the new paths, then either the win stages or a
 * hint. Paths are trees of TileConnectionData walked recursively, with connection views looked up
 * in ConnectionViewPool by source tile and direction. The public AnimateWin drives a noise-based
 * board shake that Update applies each frame while animateWin is set.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using TapFramework.Utils.AnimationSequencer;
using TapFramework.Utils.Behaviours;
using TapFramework.Utils.Extensions;
using TapFramework.Utils.Math;
using TapFramework.Utils.Structures;
using UnityEngine;
using UnityEngine.Events;

public class LevelView : MonoBehaviour
{
    /// <summary>
    /// Raised by OnTileClicked with the id of the clicked tile view.
    /// </summary>
    public UnityAction<int> TileViewInputOcurred;
	/// <summary>
	/// Keyed by tile id and filled by SpawnTiles; ids from connection, hint and rotation data are
	/// looked up here directly, so an id without a view throws KeyNotFoundException.
	/// </summary>
	public Dictionary<int, TileView> tiles { get; private set; }
    private LevelModel levelModel;
    /// <summary>
    /// Connection data of the last applied state; null until Initialize, which is why the first
    /// AnimateConnections call skips the deactivation pass entirely.
    /// </summary>
    private GameplayEventData previousSetting;
    /// <summary>
    /// Cached in Awake and hides Component.transform for the whole class.
    /// </summary>
    private new Transform transform;
    private LaserColorConfig laserColorConfig;
    private AnimationSequencer sequencer;
    /// <summary>
    /// Root sequence of the current move; AnimateRotation, AnimateConnections and the private
    /// AnimateWin append to it, so AnimatePlayerMove must create it before calling them.
    /// </summary>
    private AnimationSequence animatePlayerMoveSequence;
    private AnimationSequence rotationSequence;
    /// <summary>
    /// Assigned only in Initialize, so every hint search walks this path data while checking
    /// rotations against the live levelModel.
    /// </summary>
    private GameplayEventData hintData;
    /// <summary>
    /// Tile currently showing the hint; PrepareHintAnimation compares the new target with it to
    /// decide whether to stop, keep or replace the hint.
    /// </summary>
    private TileView hintTile;
    /// <summary>
    /// Starts the pre-win shake: amplitude and speed are tweened from their INIT values to their
    /// final values over PRE_WIN_DURATION, while Update turns them into position offsets. Returns
    /// zero at once and the tweens keep running. Example timing with PRE_WIN_DURATION 1,
    /// PRE_WIN_LEVEL_SIZE_ANIMATION_BEFORE 0.3 and PRE_WIN_LEVEL_SIZE_ANIMATION_TIME 0.5: the
    /// scale-up runs from 0.7 to 1.2, the snap-back move fires at 1.0 and the scale-back starts at
    /// max(1.0, 1.2) = 1.2.
    /// </summary>
    public float AnimateWin() {
        AudioController.PlayWinSound();
        shakeAmplitude = AnimationConstants.Instance.PRE_WIN_ANIMATION_AMPLITUDE_INIT;
        shakeSpeed = AnimationConstants.Instance.PRE_WIN_ANIMATION_SPEED_INIT;
        DOTween.To(() => { return shakeAmplitude; }, x => { shakeAmplitude = x; }, AnimationConstants.Instance.PRE_WIN_ANIMATION_AMPLITUDE, AnimationConstants.Instance.PRE_WIN_DURATION)
               .SetEase(AnimationConstants.Instance.PRE_WIN_ANIMATION_AMPLITUDE_EASING);
        DOTween.To(() => { return shakeSpeed; }, x => { shakeSpeed = x; }, AnimationConstants.Instance.PRE_WIN_ANIMATION_SPEED, AnimationConstants.Instance.PRE_WIN_DURATION)
               .SetEase(AnimationConstants.Instance.PRE_WIN_ANIMATION_SPEED_EASING);
        // Only the x scale is read, so the grow and shrink tweens set all three axes from it; the
        // resting position captured here is what Update shakes around and what the final move
        // restores.
        levelSize = transform.localScale.x;
        targetLevelSize = levelSize * AnimationConstants.Instance.PRE_WIN_LEVEL_SIZE_FACTOR;
        position = transform.localPosition;
        // Kills tweens already on the transform, such as an earlier win's scale tweens, so they
        // cannot fight the new scale and move tweens.
        transform.DOKill();
        // The scale-up starts PRE_WIN_LEVEL_SIZE_ANIMATION_BEFORE seconds before the shake ends,
        // and its completion stops the shake if that comes first.
        transform.DOScale(new Vector3(targetLevelSize, targetLevelSize, targetLevelSize),
                          AnimationConstants.Instance.PRE_WIN_LEVEL_SIZE_ANIMATION_TIME).SetDelay(AnimationConstants.Instance.PRE_WIN_DURATION - AnimationConstants.Instance.PRE_WIN_LEVEL_SIZE_ANIMATION_BEFORE)
               .SetEase(AnimationConstants.Instance.PRE_WIN_LEVEL_SIZE_EASING)
               .OnComplete(() => { animateWin = false; });
        // The scale-back starts when the shake window ends, or when the scale-up ends if that is
        // later, so the two scale tweens never run at once.
        transform.DOScale(new Vector3(levelSize, levelSize, levelSize),
                          AnimationConstants.Instance.POST_WIN_LEVEL_SIZE_ANIMATION_TIME)
               .SetEase(AnimationConstants.Instance.POST_WIN_LEVEL_SIZE_EASING)
               .SetDelay(Mathf.Max(AnimationConstants.Instance.PRE_WIN_DURATION, AnimationConstants.Instance.PRE_WIN_DURATION - AnimationConstants.Instance.PRE_WIN_LEVEL_SIZE_ANIMATION_BEFORE + AnimationConstants.Instance.PRE_WIN_LEVEL_SIZE_ANIMATION_TIME));
        // Zero-length move snaps the board back to its resting position once the shake window
        // ends, and stops the shake if the scale-up has not.
        transform.DOLocalMove(position, 0).SetDelay(AnimationConstants.Instance.PRE_WIN_DURATION)
               .OnComplete(() => { animateWin = false; });
        // Set after the tweens are scheduled; from the next Update the board shakes until either
        // completion callback clears it.
        animateWin = true;
        return 0.0f;
    }
    private bool animateWin = false;
    private float shakeAmplitude;
    private float shakeSpeed;
    private float levelSize;
    private float targetLevelSize;
    private Vector3 position;
	
    /// <summary>
    /// While animateWin is set, offsets the board from the saved position by two Perlin samples
    /// taken on separate noise rows (0.25 and 0.75), so x and y wobble independently. Subtracting
    /// 0.5 centres the noise on zero, giving offsets of roughly half the amplitude either way. Real
    /// time is used, so Time.timeScale does not affect the shake, and assigning a Vector2 sets
    /// local z to 0.
    /// </summary>
    private void Update() {
        if (animateWin) {
            transform.localPosition = new Vector2(
                position.x + (Mathf.PerlinNoise(Time.realtimeSinceStartup * shakeSpeed, 0.25f) - 0.5f) * shakeAmplitude,
                position.y + (Mathf.PerlinNoise(Time.realtimeSinceStartup * shakeSpeed, 0.75f) - 0.5f) * shakeAmplitude
            );
        }
    }
	
    /// <summary>
    /// Picks the first badly rotated tile found by a depth-first walk from each hint path root, in
    /// dictionary order. Returns null when nothing is found or when that tile already carries the
    /// hint. Otherwise it stops the old hint, marks the new tile and returns a one-step
    /// HintAnimation sequence for it.
    /// </summary>
    public AnimationSequence PrepareHintAnimation() {
        TileView target = null;
		
        foreach (var element in hintData.tileConnections) {
            // First throws if a root list is empty, so every entry in hintData must hold at least
            // one node.
            target = RecurseFindHintTile(element.Value.First());
            if (target != null) {
                break;
            }
        }
        // A different target, or none, stops the old hint animation; the same target returns early
        // so the running hint is not restarted.
        if (hintTile != null && hintTile != target) {
            hintTile.DeanimateHint();
        }
        else if (hintTile != null && hintTile == target) {
            return null;
        }
        if (target != null) {
            hintTile = target;
            hintTile.hintTarget = true;
            var sequence = new AnimationSequence(hintTile);
            sequence.Enqueue(new HintAnimation());
            return sequence;
        }
        return null;
    }
    /// <summary>
    /// Pre-order search: the node's own tile comes first, then for each outgoing connection its
    /// passing tiles, then that connection's target subtree before the next connection. Example:
    /// root A is correct and its first connection passes B (correct) and ends at C (wrong), so C is
    /// returned without looking at A's second connection.
    /// </summary>
    private TileView RecurseFindHintTile(TileConnectionData data) {
        if (data == null) {
            return null;
        }
        if (!levelModel.GetTile(data.currentTileID).IsProperlyRotated()) {
            return tiles[data.currentTileID];
        }
        foreach (var connection in data.nextTileConnections) {
            foreach (var nextTileID in connection.passingTilesID) {
                if (!levelModel.GetTile(nextTileID).IsProperlyRotated()) {
                    return tiles[nextTileID];
                }
            }
            var ret = RecurseFindHintTile(connection.target);
            if (ret != null) {
                return ret;
            }
        }
        return null;
    }

    private void Awake() {
        // Caches the sequencer and transform and creates the tiles dictionary before Initialize
        // fills it.
        sequencer = Singleton<AnimationSequencer>.Instance;
        transform = GetComponent<Transform>();
        tiles = new Dictionary<int, TileView>();
    }

    /// <summary>
    /// levelModel must be set before SpawnTiles reads it. The first AnimateConnections call runs
    /// with previousSetting still null and animate false, so paths are lit directly and nothing is
    /// queued. previousSetting is stored afterwards, so the first move diffs against this initial
    /// state.
    /// </summary>
    public void Initialize(GameplayModel gameplayModel) {
        levelModel = gameplayModel.levelModel;
		laserColorConfig = ColorConfigProvider.GetLaserColorConfig();
        SpawnTiles();
        AnimateConnections(gameplayModel.GetCurrentConnectionData(), false);
        previousSetting = gameplayModel.GetCurrentConnectionData();
        hintData = gameplayModel.GetHintData();
        if (Singleton<GameplayController>.Instance.hintsEnabled) {
            AnimateHints();
        }
    }
    public void AnimateHints() {
        sequencer.RunSequence(PrepareHintAnimation());
    }
    /// <summary>
    /// Clearing hintTile makes the next PrepareHintAnimation treat any found tile as new.
    /// </summary>
    public void DisableHints() {
        if (hintTile != null) {
            hintTile.DeanimateHint();
            hintTile = null;
        }
    }
    /// <summary>
    /// Playback order follows the enqueue order: rotations, then deactivations and activations from
    /// AnimateConnections, then either the win stages or a hint. previousSetting is replaced before
    /// the sequence runs, so the next move diffs against this move's data.
    /// </summary>
    public void AnimatePlayerMove(GameplayEventData data, bool win) {
        animatePlayerMoveSequence = new AnimationSequence();
        AnimateRotation(data);
        AnimateConnections(data, true);
        if (win) {
            // Hints are stopped first so no hint animation stays over the win animations.
            DisableHints();
            AnimateWin(data);
        }
        else if (Singleton<GameplayController>.Instance.hintsEnabled) {
            animatePlayerMoveSequence.Enqueue(PrepareHintAnimation());
        }
        previousSetting = data;
        sequencer.RunSequence(animatePlayerMoveSequence);
    }
    /// <summary>
    /// Appends four stages in order: win effects along every path from each root, the background
    /// flash, the board shake on this view, then a DestinationWinAnimation for each tile the model
    /// marks as Destination.
    /// </summary>
    private void AnimateWin(GameplayEventData data) {
        var energizedPipesSequence = new AnimationSequence(true);
        foreach (var element in data.tileConnections) {
            var subSequence = new AnimationSequence();
            RecurseAnimateWin(element.Value.First(), subSequence);
            energizedPipesSequence.Enqueue(subSequence);
        }
        var shakeSequence = new AnimationSequence(Singleton<GameplayBackground>.Instance);
        shakeSequence.Enqueue(new FlashWinAnimation());
        var shakeVisualSequence = new AnimationSequence(this);
        shakeVisualSequence.Enqueue(new ShakeWinAnimation());
        var destinationVisualSequence = new AnimationSequence(true);
        foreach (var tile in tiles) {
            if (levelModel.GetTile(tile.Key).tileType == TileType.Destination) {
                var subSequence = new AnimationSequence(tile.Value);
                subSequence.Enqueue(new DestinationWinAnimation());
                destinationVisualSequence.Enqueue(subSequence);
            }
        }
        animatePlayerMoveSequence.Enqueue(energizedPipesSequence);
        animatePlayerMoveSequence.Enqueue(shakeSequence);
        animatePlayerMoveSequence.Enqueue(shakeVisualSequence);
        animatePlayerMoveSequence.Enqueue(destinationVisualSequence);
    }
    /// <summary>
    /// For each outgoing connection, builds a sequence holding that beam's win animation followed
    /// by the whole target subtree, so the effect follows each branch from root to leaves. The beam
    /// animation is added only when its pooled view exists and is active. All branches of one tile
    /// are grouped and appended to the caller's sequence, and a null node ends the branch.
    /// </summary>
    private void RecurseAnimateWin(TileConnectionData data, AnimationSequence sequence) {
        if (data == null) {
            return;
        }
        var subSequenceWin = new AnimationSequence(true);
        foreach (var connection in data.nextTileConnections) {
            var connectionView = ConnectionViewPool.GetExistingConnectionView(data.currentTileID, connection.direction);
            var animationSequenceWinVisuals = new AnimationSequence();
            if (connectionView != null && connectionView.active) {
                var subSubSequence = new AnimationSequence(connectionView);
                subSubSequence.Enqueue(new ConnectionWinAnimation());
                animationSequenceWinVisuals.Enqueue(subSubSequence);
            }
            RecurseAnimateWin(connection.target, animationSequenceWinVisuals);
            subSequenceWin.Enqueue(animationSequenceWinVisuals);
        }
        sequence.Enqueue(subSequenceWin);
    }

    /// <summary>
    /// Each view is turned to the model's rotation immediately and a RotateAnimation is queued for
    /// it; every rotated id must have a view in tiles.
    /// </summary>
    private void AnimateRotation(GameplayEventData data) {
        rotationSequence = new AnimationSequence(true);
        foreach (var id in data.rotatedTilesID) {
            var tileView = tiles[id];
            tileView.Rotate(levelModel.GetTile(id).rotation);
            var sequence = new AnimationSequence(tileView);
            sequence.Enqueue(new RotateAnimation());
            rotationSequence.Enqueue(sequence);
        }
        animatePlayerMoveSequence.Enqueue(rotationSequence);
    }

    /// <summary>
    /// With animate false both sequences stay null and activation is applied directly; deactivation
    /// only runs once previousSetting exists.
    /// </summary>
    private void AnimateConnections(GameplayEventData data, bool animate) {
        AnimationSequence deactivationSequence = null;
        AnimationSequence activationSequence = null;
        if (animate) {
            deactivationSequence = new AnimationSequence(true);
            activationSequence = new AnimationSequence(true);
        }
        if (previousSetting != null) {
            foreach (var element in previousSetting.tileConnections) {
                // The new data is indexed with each previous root key, so every previous key must
                // still exist in data.tileConnections, else KeyNotFoundException.
                DeactivatePathConnections(data.tileConnections[element.Key], element.Value, data.rotatedTilesID, deactivationSequence);
            }
        }
        foreach (var element in data.tileConnections) {
            var activationAnimationSequence = new AnimationSequence();
            RecurseActivatePathConnections(element.Value.First(), activationAnimationSequence, animate);
            if (activationSequence != null) {
                activationSequence.Enqueue(activationAnimationSequence);
            }
        }
        // Deactivations are queued before activations, so beams that went out play before the new
        // ones light up.
        if (animate) {
            animatePlayerMoveSequence.Enqueue(deactivationSequence);
            animatePlayerMoveSequence.Enqueue(activationSequence);
        }
    }
    /// <summary>
    /// A node's wave is its own tile plus every tile its outgoing connections pass through. Each is
    /// marked energized, and when animating, a tile not already in its energized animation gets an
    /// EnergizeAnimation delayed by its grid distance from the node. Each connection's beam and
    /// target subtree then form their own sequence inside this node's group, which is appended only
    /// when animating and non-empty.
    /// </summary>
    private void RecurseActivatePathConnections(TileConnectionData connectionData, AnimationSequence activationSequence, bool animate) {
        if (connectionData == null) {
            return;
        }
        var activationSubsequence = new AnimationSequence(true);
        var wave = new List<TileView>();
        wave.Add(tiles[connectionData.currentTileID]);
        foreach (var connection in connectionData.nextTileConnections) {
            foreach (var tileID in connection.passingTilesID) {
                wave.Add(tiles[tileID]);
            }
        }
        foreach (var tileView in wave) {
            tileView.energized = true;
            // Tiles already showing the energized animation, and every tile when not animating,
            // are set at once by Energize(0, false).
            if (animate && !tileView.IsEnergizedAnimation()) {
                float delay = 0.0f;
                if (tileView != tiles[connectionData.currentTileID]) {
                    Point2D previousPos = levelModel.GetTile(connectionData.currentTileID).position;
                    Point2D pos = levelModel.GetTile(tileView.id).position;
                    // Distance along the single changed axis: |dx| if non-zero, otherwise |dy|.
                    // Example: node at (2,3) and tile at (2,6) give diff (0,3), distance 3 and a
                    // delay of 3 × CONNECTION_ANIMATION_DURATION.
                    Point2D diff = pos - previousPos;
                    float distance = 0.0f;
                    if (diff.x != 0) {
                        distance = Mathf.Abs(diff.x);
                    }
                    else if (diff.y != 0) {
                        distance = Mathf.Abs(diff.y);
                    }
                    else {
                        distance = 0.0f;
                    }
                    delay = AnimationConstants.Instance.CONNECTION_ANIMATION_DURATION * distance;
                }
                var energizeSequence = new AnimationSequence(tileView);
                energizeSequence.Enqueue(new EnergizeAnimation(delay));
                activationSubsequence.Enqueue(energizeSequence);
            }
            else {
                tileView.Energize(0, false);
            }
        }
        foreach (var connection in connectionData.nextTileConnections) {
            var singleConnectionAnimationSequence = new AnimationSequence();
            ActivateConnection(connectionData.currentTileID, connection, singleConnectionAnimationSequence, animate);
            RecurseActivatePathConnections(connection.target, singleConnectionAnimationSequence, animate);
            activationSubsequence.Add(singleConnectionAnimationSequence);
        }
        // The animate check also keeps the null activationSequence of the non-animated path from
        // being used.
        if (animate && activationSubsequence.Count > 0) {
            activationSequence.Enqueue(activationSubsequence);
        }
    }
	
    /// <summary>
    /// First pass: any previous entry whose own tile, or a tile passed by its outgoing connections,
    /// was rotated this move has its whole subtree torn down. Second pass: each outgoing connection
    /// of a previous entry with no match in the new data is turned off, and the entry's wave tiles
    /// that the model no longer reports energized are then dimmed. Example: rotating tile 7, which
    /// a previous connection passed through, deactivates that entry and all beams below it.
    /// </summary>
    private void DeactivatePathConnections(List<TileConnectionData> tileConnections, List<TileConnectionData> previousTileConnections, List<int> rotatedTilesID, AnimationSequence deactivationSequence) {
        for (int i = 0; i < previousTileConnections.Count; ++i) {
            if (rotatedTilesID.Any(x => { return x == previousTileConnections[i].currentTileID || previousTileConnections[i].nextTileConnections.Any(y => { return y.passingTilesID.Contains(x); }); })) {
                RecurseDeactivatePathConnections(previousTileConnections[i], deactivationSequence);
            }
        }
        foreach (var previousTileConnection in previousTileConnections) {
            var connectionDeactivated = false;
            foreach (var connection in previousTileConnection.nextTileConnections) {
                if (!IsConnectionExistant(connection, previousTileConnection.currentTileID, tileConnections)) {
                    DeactivateConnection(previousTileConnection.currentTileID, connection, deactivationSequence);
                    connectionDeactivated = true;
                }
            }
            if (connectionDeactivated) {
                var wave = new List<TileView>();
                wave.Add(tiles[previousTileConnection.currentTileID]);
                foreach (var connection in previousTileConnection.nextTileConnections) {
                    foreach (var tileID in connection.passingTilesID) {
                        wave.Add(tiles[tileID]);
                    }
                }
                foreach (var tileView in wave) {
                    // Only tiles the model no longer reports energized are dimmed, so a tile still
                    // lit by another path keeps its state.
                    if (!levelModel.GetTile(tileView.id).IsEnergized()) {
                        tileView.energized = false;
                        var sequence = new AnimationSequence(tileView);
                        sequence.Enqueue(new DeenergizeAnimation());
                        deactivationSequence.Enqueue(sequence);
                    }
                }
            }
        }
    }
    /// <summary>
    /// A connection counts as existing when the new data has an entry for the same source tile with
    /// a connection to the same target tile id, or when both targets are null. Direction and
    /// passing tiles are not compared, and a null connection never matches.
    /// </summary>
    private bool IsConnectionExistant(SingleConnection connection, int currentTileID, List<TileConnectionData> tileConnections) {
        if (connection == null) {
            return false;
        }
        foreach (var tileConnection in tileConnections) {
            if (tileConnection.currentTileID == currentTileID) {
                foreach (var conn in tileConnection.nextTileConnections) {
                    if (conn.target == null && connection.target == null) {
                        return true;
                    }
                    else if (conn.target == null || connection.target == null) {
                        continue;
                    }
                    else if (conn.target.currentTileID == connection.target.currentTileID) {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Turns off every beam in the subtree and dims each wave tile the model no longer reports
    /// energized; the node's own wave is handled before recursing into each target.
    /// </summary>
    private void RecurseDeactivatePathConnections(TileConnectionData tileConnectionData, AnimationSequence deactivationSequence) {
        if (tileConnectionData == null) {
            return;
        }
        var currentTileView = tiles[tileConnectionData.currentTileID];
        var wave = new List<TileView>();
        wave.Add(currentTileView);
        foreach (var connection in tileConnectionData.nextTileConnections) {
            DeactivateConnection(tileConnectionData.currentTileID, connection, deactivationSequence);
            foreach (var tileID in connection.passingTilesID) {
                wave.Add(tiles[tileID]);
            }
        }
        foreach (var tileView in wave) {
            if (!levelModel.GetTile(tileView.id).IsEnergized()) {
                tileView.energized = false;
                var sequence = new AnimationSequence(tileView);
                sequence.Enqueue(new DeenergizeAnimation());
                deactivationSequence.Enqueue(sequence);
            }
        }
        foreach (var connection in tileConnectionData.nextTileConnections) {
            RecurseDeactivatePathConnections(connection.target, deactivationSequence);
        }
    }

    /// <summary>
    /// Sizes a beam in tile units. With a target tile, the length is the axis distance minus the
    /// offsets at both ends, e.g. distance 3 with offsets 0.5 and 0 gives 2.5. With only passing
    /// tiles, it is the distance to the last one minus the start offset plus 1, e.g. 3 - 0.5 + 1 =
    /// 3.5 with fill 2.5 / 3.5 ≈ 0.71. With neither, the length is 1 and the fill 0.5.
    /// </summary>
    private void ActivateConnection(int tileID, SingleConnection connection, AnimationSequence activationSequence, bool animate) {
        if (connection.direction == Point2D.zero) {
            return;
        }
        var connectionView = ConnectionViewPool.GetExistingConnectionView(tileID, connection.direction);
        // Reuses the pooled view for this source tile and direction, otherwise takes a new one
        // parented under the level.
        if (connectionView == null) {
            connectionView = ConnectionViewPool.GetNewConnectionView(transform);
        }
        var tileView = tiles[tileID];
        float connectionLength = 1.0f;
        float previousOffset = tileView.GetConnectionAnimationDistance(connection.direction);
        bool originFullDistance = false;
        bool destinationFullDistance = false;
        var tileModel = levelModel.GetTile(tileView.id);
        var tilePosition = tileModel.position;
        bool teleport = tileModel.tileType == TileType.Teleport;
        float fillRate = 1.0f;
        if (connection.target != null) {
            var targetTileModel = levelModel.GetTile(connection.target.currentTileID);
            var targetPosition = targetTileModel.position;
            var targetTileView = tiles[connection.target.currentTileID];
            Point2D diff = targetPosition - tilePosition;
            if (diff.x != 0) {
                connectionLength = Mathf.Abs(diff.x);
            }
            else if (diff.y != 0) {
                connectionLength = Mathf.Abs(diff.y);
            }
            else {
                connectionLength = 0.0f;
            }
            var nextOffset = targetTileView.GetConnectionAnimationDistance(connection.direction.Opposite());
            connectionLength -= previousOffset;
            connectionLength -= nextOffset;
            // originFullDistance is set when the target is a corner, double corner or teleport
            // with a zero entry offset.
            originFullDistance = (targetTileModel.tileType == TileType.Corner || targetTileModel.tileType == TileType.DoubleCorner || targetTileModel.tileType == TileType.Teleport) && nextOffset == 0;
            // A target with no onward connections that is not a Destination reduces the fill; with
            // length 2.5 that is 1 - 0.6 / 2.5 = 0.76.
            if (connection.target.nextTileConnections.Count == 0 && targetTileModel.tileType != TileType.Destination) {
                fillRate = 1.0f - 0.6f / connectionLength;
                destinationFullDistance = true;
            }
        }
        else if (connection.passingTilesID.Count > 0) {
            var targetTileModel = levelModel.GetTile(connection.passingTilesID.Last());
            var targetPosition = targetTileModel.position;
            Point2D diff = targetPosition - tilePosition;
            if (diff.x != 0) {
                connectionLength = Mathf.Abs(diff.x);
            }
            else if (diff.y != 0) {
                connectionLength = Mathf.Abs(diff.y);
            }
            else {
                connectionLength = 0.0f;
            }
            connectionLength = connectionLength - previousOffset + 1.0f;
            fillRate = (connectionLength - 1.0f) / connectionLength;
        }
        else {
            fillRate = 0.5f;
        }
        
        if (animate) {
            var sequence = new AnimationSequence(connectionView);
            // Properties are compared exactly, floats included; a beam whose view already matches,
            // is active and is in its energized animation queues nothing, so unchanged beams do
            // not replay on every move.
            if (connectionView.tileID != tileView.id || connectionView.direction != connection.direction || connectionView.length != connectionLength || connectionView.offset != previousOffset ||
                !connectionView.active || !connectionView.energizedAnimation || connectionView.fill != fillRate) {
                var s = new AnimationSequence(true);
                if (levelModel.GetTile(tileView.id).tileType == TileType.Teleport) {
                    // The teleport sound plays only when the source, direction or start offset
                    // changed or the beam was not energized; a change in length or fill alone
                    // replays the beam silently.
                    if (connectionView.tileID != tileView.id || connectionView.direction != connection.direction || connectionView.offset != previousOffset || !connectionView.energizedAnimation) {
                        var teleportSoundSequence = new AnimationSequence(tileView);
                        teleportSoundSequence.Enqueue(new TeleportSoundAnimation());
                        s.Enqueue(teleportSoundSequence);
                    }
                }
                connectionView.Activate(tileView.rootTransform.position, tileView.id, connection.direction, previousOffset, connectionLength, laserColorConfig.laserColor, originFullDistance, teleport, destinationFullDistance, fillRate);
                
                sequence.Enqueue(new ConnectionEnergizeAnimation());
                s.Enqueue(sequence);
                activationSequence.Enqueue(s);
            }
        }
        else {
            // Without animation the beam is configured and shown at once.
            connectionView.Activate(tileView.rootTransform.position, tileView.id, connection.direction, previousOffset, connectionLength, laserColorConfig.laserColor, originFullDistance, teleport, destinationFullDistance, fillRate);
            connectionView.Show(false);
        }
    }

    /// <summary>
    /// Deactivate is applied while the tree is built, and only the ConnectionDeenergizeAnimation
    /// waits for playback. A zero direction or a missing pooled view means there is nothing to turn
    /// off.
    /// </summary>
    private void DeactivateConnection(int tileID, SingleConnection connection, AnimationSequence deactivationSequence) {
        if (connection.direction == Point2D.zero) {
            return;
        }
        var connectionView = ConnectionViewPool.GetExistingConnectionView(tileID, connection.direction);
        if (connectionView == null) {
            return;
        }
        connectionView.Deactivate();
        var sequence = new AnimationSequence(connectionView);
        sequence.Enqueue(new ConnectionDeenergizeAnimation());
        deactivationSequence.Enqueue(sequence);
    }

    private void OnTileClicked(int id) {
        TileViewInputOcurred.Dispatch(id);
    }
    /// <summary>
    /// Scans the content bounding box from FindRealContentSizeAndShift (size in first, origin in
    /// second), creating a view for each non-null cell and subscribing to its clicks.
    /// </summary>
    private void SpawnTiles() {
        var shiftedSizeAndPosition = levelModel.FindRealContentSizeAndShift();
        var size = shiftedSizeAndPosition.first;
        var position = shiftedSizeAndPosition.second;
        for (int i = position.x; i < position.x + size.x; ++i) {
            for (int j = position.y; j < position.y + size.y; ++j) {
                var tileModel = levelModel.GetTile(i, j);
                if (tileModel != null) {
                    var tileView = TileViewFactory.CreateTileView(tileModel, transform, levelModel);
                    tiles[tileView.id] = tileView;
                    tileView.Clicked += OnTileClicked;
                }
            }
        }
    }
    /// <summary>
    /// Unsubscribes from each tile view; the null check also skips views Unity has already
    /// destroyed.
    /// </summary>
    private void OnDestroy() {
        foreach (var tile in tiles) {
            if (tile.Value != null) {
                tile.Value.Clicked -= OnTileClicked;
            }
        }
    }
}
