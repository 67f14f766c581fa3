/*
 * Sets up one level per scene and ties the model to its view. Start builds the level from the pack
 * entry selected in TApi.currentLevel, either serialized or baked from a seed, or asks the
 * generator for a random level and waits for its completion event when no valid entry exists.
 * Either path ends in Initialize, which wires model events, runs the model's first energize pass
 * and only then creates the view, whose tile taps feed back into the model. Star changes are
 * reported to TApi a frame later, and a win is reported when the animation sequencer finishes all
 * sequences. OnDestroy removes each subscription whose flag or reference shows it was made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TapFramework.Api;
using TapFramework.Gameplay;
using TapFramework.LevelPacks;
using TapFramework.Utils;
using TapFramework.Utils.AnimationSequencer;
using TapFramework.Utils.Behaviours;
using TapFramework.Utils.Extensions;
using TapFramework.Utils.Math;
using TapFramework.Utils.Structures;
using UnityEngine;

public class GameplayController : Singleton<GameplayController>
{
	[SerializeField]
	private LevelPacksConfig levelPacksConfig;
	[SerializeField]
	private GameplayTutorialText tutorialText;

	private GameplayModel gameplayModel;
	private LevelView levelView;
	/// <summary>
	/// Set only after Initialize has subscribed to the model's events, so OnDestroy knows there is
	/// something to remove.
	/// </summary>
	private bool gameplayInitialized;

	/// <summary>
	/// True while subscribed to LevelGenerationComplete, so OnDestroy can unsubscribe if the
	/// controller dies before generation finishes.
	/// </summary>
	private bool generatorCallbackAttached;
	private AnimationSequencer animationSequencer;

	public bool hintsEnabled = true;

    private void Awake()
    {
		TApi.HintsActivated += OnTurnOnHints;
		TApi.HintsDeactivated += OnTurnOffHints;
	}

    private void Start()
    {
		// Both pack and level indices must be non-negative and resolve to a config; otherwise a
		// random level is generated instead.
		if (TApi.currentLevel != null && TApi.currentLevel.first >= 0 && TApi.currentLevel.second >= 0 && levelPacksConfig.GetLevel(TApi.currentLevel) != null)
		{
			var currentLevelConfig = levelPacksConfig.GetLevel(TApi.currentLevel);
			// Hints start on only for tutorial levels; TApi events can switch them later.
			hintsEnabled = currentLevelConfig.isTutorial;
			LevelModel level = null;
			// The comparison is on the exact runtime type, so a subclass of either config type
			// matches neither branch and the level passed on stays null.
			if (currentLevelConfig.GetType() == typeof(SerializedLevelModel))
			{
				level = LevelFactory.CreateLevelModel(currentLevelConfig as SerializedLevelModel);
			}
			else if (currentLevelConfig.GetType() == typeof(BakedLevelConfig))
			{
				var bakedLevelConfig = currentLevelConfig as BakedLevelConfig;
				level = LevelGeneratorWrapper.GeneratePrebakedLevel(bakedLevelConfig.seed, bakedLevelConfig.parametersID);
			}

			Initialize(new GameplayModel(level));
		}
		else
		{
			// Subscribing before calling GenerateLevel means a completion raised from inside that
			// call still reaches OnGenerationComplete.
			LevelGeneratorWrapper.LevelGenerationComplete += OnGenerationComplete;
			generatorCallbackAttached = true;

			LevelGenerator.ResetRandomGenerator();
			// The seed is drawn from 0 up to int.MaxValue minus one, since the upper bound is
			// exclusive.
			LevelGeneratorWrapper.GenerateLevel(UnityEngine.Random.Range(0, int.MaxValue), 0);

			FindObjectOfType<GameplayCamera>().Activate();
		}

		animationSequencer = Singleton<AnimationSequencer>.Instance;
		animationSequencer.OnAllSequencesComplete += OnAllAnimationsCompleted;
	}

	private void OnGenerationComplete(LevelModel levelModel, int seed)
	{
		// Unsubscribing here keeps any later generation from reinitializing this controller with
		// another model.
		LevelGeneratorWrapper.LevelGenerationComplete -= OnGenerationComplete;
		generatorCallbackAttached = false;

		Initialize(new GameplayModel(levelModel));
	}

	private void OnAllAnimationsCompleted()
	{
		// Called whenever every animation sequence has finished; the win is reported only once the
		// model has flagged it, so the result appears after the final move's animation.
		if(gameplayModel.gameplayWon)
			TApi.GameplayWon(gameplayModel.Points.first, gameplayModel.Points.second, AnimationConstants.Instance.RESULT_WAIT_TIME);
	}

	private static void Initialize(GameplayModel gameplayModel)
	{
		Instance.gameplayModel = gameplayModel;
		Instance.gameplayModel.MoveCompleted += Instance.OnMoveCompleted;
		Instance.gameplayModel.PointsChanged += Instance.OnPointsChanged;

		// Model events are attached before this call, so if stars are already energized at the
		// start the PointsChanged raised from it still reaches OnPointsChanged.
		Instance.gameplayModel.Initialize();
		Instance.gameplayInitialized = true;

		// The view is built after the model's first energize pass, so it starts from the energized
		// state and current points.
		Instance.CreateLevelView();
	}

	private void OnTurnOnHints()
	{
		hintsEnabled = true;
		levelView.AnimateHints();
	}

	private void OnTurnOffHints()
	{
		hintsEnabled = false;
		levelView.DisableHints();
	}

	private void OnPointsChanged()
	{
		StartCoroutine(NotifyPointsChanged());
	}
	
	IEnumerator NotifyPointsChanged()
	{
		// A zero-second wait still defers the report to a later frame instead of sending it during
		// the move handling that raised it.
		yield return new WaitForSeconds(0);
		TApi.StarsChanged(gameplayModel.Points.first, gameplayModel.Points.second);
	}

	private void OnMoveCompleted(GameplayEventData gameplayEventData)
	{
		// The won flag travels with the move so the view can animate the winning move differently.
		levelView.AnimatePlayerMove(gameplayEventData, gameplayModel.gameplayWon);
	}

	private void CreateLevelView()
	{
		levelView = LevelViewFactory.CreateLevelView(gameplayModel.levelModel);
		levelView.TileViewInputOcurred += OnTileViewInputOcurred;

		levelView.Initialize(gameplayModel);
	}

	private void OnTileViewInputOcurred(int id)
	{
		gameplayModel.HandlePlayerInput(id);
	}

	private bool HandleEditorLevel()
	{
		var levelToLoad = LevelEditorController.GetCurrentLoadedLevel();
		FindObjectOfType<GameplayCamera>().Activate();

		if(levelToLoad != null)
		{
			Initialize(new GameplayModel(LevelFactory.CreateLevelModel(levelToLoad)));
			return true;
		}

		return false;
	}

	private void OnDestroy()
	{
        //Unregister all events
        if (levelView != null)
        {
            levelView.TileViewInputOcurred -= OnTileViewInputOcurred;
        }

        // Both checks are needed: gameplayModel can exist without its events being attached only
        // if Initialize never reached them.
        if (gameplayModel != null && gameplayInitialized)
        {
            gameplayModel.MoveCompleted -= OnMoveCompleted;
            gameplayModel.PointsChanged -= OnPointsChanged;
		}

        if (generatorCallbackAttached)
        {
            generatorCallbackAttached = false;
            LevelGeneratorWrapper.LevelGenerationComplete -= OnGenerationComplete;
        }

        if (animationSequencer != null)
        {
            animationSequencer.OnAllSequencesComplete -= OnAllAnimationsCompleted;
		}

        TApi.HintsActivated -= OnTurnOnHints;
        TApi.HintsDeactivated -= OnTurnOffHints;
    }
}
