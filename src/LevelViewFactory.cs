/*
 * Instantiates the level prefab at the centre of the safe area, scaled so the level's content fits
 * the safe area but never beyond scaleCap, then configures the gameplay background. The static
 * method reads the serialized camera, prefab and cap from the singleton instance.
 */
using TapFramework.Api;
using TapFramework.Utils.Behaviours;
using UnityEngine;

public class LevelViewFactory : Singleton<LevelViewFactory> {
    [SerializeField]
    private LevelView levelViewPrefab;
    [SerializeField]
    private Camera gameplayCamera;
    [SerializeField]
    private float scaleCap;
    public static LevelView CreateLevelView(LevelModel levelModel) {
        float SAFE_HEIGHT = TApi.SafeArea.height;
        float SAFE_WIDTH = TApi.SafeArea.width;
        float CAMERA_HEIGHT = Singleton<LevelViewFactory>.Instance.gameplayCamera.pixelHeight;
        float CAMERA_WIDTH = Singleton<LevelViewFactory>.Instance.gameplayCamera.pixelWidth;
        var sizeAndShift = levelModel.FindRealContentSizeAndShift();
        var levelHeight = (float)sizeAndShift.first.y;
        var levelWidth = (float)sizeAndShift.first.x;
        var CAMERA_ORTHO_BASED_HEIGHT = Singleton<LevelViewFactory>.Instance.gameplayCamera.orthographicSize * 2f;
        var CAMERA_RATIO_BASED_WIDTH = Singleton<LevelViewFactory>.Instance.gameplayCamera.aspect * CAMERA_ORTHO_BASED_HEIGHT;
        var HEIGHT_SCALE = SAFE_HEIGHT / CAMERA_HEIGHT;
        var WIDTH_SCALE = SAFE_WIDTH / CAMERA_WIDTH;
        var CAPPED_HEIGHT_RATIO = levelHeight / CAMERA_ORTHO_BASED_HEIGHT;
        var CAPPED_WIDTH_RATIO = levelWidth / CAMERA_RATIO_BASED_WIDTH;
        var cappedScale = Singleton<LevelViewFactory>.Instance.scaleCap;
        // Compares the share of the camera's world view the level fills at scale 1 with the share
        // of the screen the safe area covers. Example: a 12-tile-tall level in a 10-unit view
        // gives 1.2, against a safe area of 0.9 of the pixel height, so the vertical fit is 0.9 /
        // 1.2 = 0.75. The smallest of both fits and scaleCap is then used.
        if ((CAPPED_HEIGHT_RATIO > HEIGHT_SCALE || CAPPED_WIDTH_RATIO > WIDTH_SCALE)) {
            var HORIZONTAL_CAP_SCALE = WIDTH_SCALE / CAPPED_WIDTH_RATIO;
            var VERTICAL_CAP_SCALE = HEIGHT_SCALE / CAPPED_HEIGHT_RATIO;
            cappedScale = Mathf.Min(HORIZONTAL_CAP_SCALE, VERTICAL_CAP_SCALE, cappedScale);
        }
        // The safe-area centre is in screen pixels; assigning it through a Vector2 puts the level
        // at world z 0.
        Vector2 screenToWorldTarget = Singleton<LevelViewFactory>.Instance.gameplayCamera.ScreenToWorldPoint(TApi.SafeArea.center);
        var levelView = Object.Instantiate(Singleton<LevelViewFactory>.Instance.levelViewPrefab);
        levelView.transform.position = screenToWorldTarget;
        levelView.transform.localScale = new Vector3(cappedScale, cappedScale, cappedScale);
        var backgroundConfig = ColorConfigProvider.GetBackgroundColorConfig();
        Singleton<GameplayBackground>.Instance.Configure(backgroundConfig.backgroundSprite, backgroundConfig.particles);
        return levelView;
    }
}
