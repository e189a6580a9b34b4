/*
 * Shows the story-mode level map: one MenuItem per level at a fixed position, joined by lines,
 * scrolled sideways by dragging or flinging, with the Flou sprite marking the chosen level.
 * LoadContent loads the textures and the particle engine, and Begin then builds or refreshes the
 * items from Playerdata.Current. Update turns raw touch state into taps and camera scrolling with
 * inertia. A tap moves Flou to a level, and a second tap on the level Flou already stands on
 * switches to that level's game part. Draw renders the parallax background, the lines, the items,
 * Flou and the particles.
 */
namespace Flou.StoryMenu
{
  using System;
  using System.Collections.Generic;

  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;
  using Microsoft.Xna.Framework.Input.Touch;

  public class Menu : Gamepart
  {
    #region Fields and Properties
    private List<MenuItem> _menuItems;
    private Texture2D _flouTexture;
    private Texture2D _bgTex;
    private Texture2D _runnerLevelTexture;
    private Texture2D _asteroidLevelTexture;
    private Texture2D _thirdModeLevelTexture;
    private Texture2D _lineTexture;

    /// <summary>
    /// Horizontal distance dragged in the current touch; it goes back to zero whenever the last
    /// four frame deltas add up to less than 10 pixels.
    /// </summary>
    private float _deltaDistance;
    /// <summary>
    /// Null when no touch is in progress; otherwise the time the current touch has lasted, used to
    /// turn the drag into a fling speed.
    /// </summary>
    private TimeSpan? _deltaTime;
    private Vector2? _previousTouchPosition;

    private Vector2 _cameraPosition = new Vector2();


    private MenuItem _selectedMenuItem;
    private ParticleEngine _particle;
    /// <summary>
    /// Counts Update calls since Begin; particles are not updated during the first 11 of them.
    /// </summary>
    private int _beginCount;
    /// <summary>
    /// Where the last single touch was pressed; a release within 50 pixels of it counts as a tap.
    /// </summary>
    private Vector2 _downPoint;


    /// <summary>
    /// Map position of each level, indexed by level index, so BuildMenu handles at most 13 levels.
    /// </summary>
    private readonly static Vector2[] LevelPositions = new Vector2[]{
      new Vector2(100f,240f),
      new Vector2(300f,130f),
      new Vector2(290f,360f),
      new Vector2(610f,140f),
      new Vector2(630f,350f),
      new Vector2(910f,110f),
      new Vector2(870f,370f),
      new Vector2(1230f,100f),
      new Vector2(1200f,320f),
      new Vector2(1550f,270f),
      new Vector2(1800f,200f),
      new Vector2(2100f,280f),
      new Vector2(2400f,240f),
    };

    /// <summary>
    /// Pairs of menu item indexes joined by a line in Draw; they reach index 12, so at least 13
    /// items must exist.
    /// </summary>
    private readonly static Point[] Lines = 
      new Point[]
			{
				new Point(0, 1),
				new Point(0, 2),
				new Point(1, 3),
				new Point(2, 4),
				new Point(3, 6),
				new Point(4, 5),
				new Point(5, 7),
				new Point(6, 8),
				new Point(7, 9),
				new Point(8, 9),
				new Point(9, 10),
				new Point(10, 11),
				new Point(11, 12),
			};

    public Flou.Storymode.Level SelectedLevel { get; set; }
    
    //scrolling
    float _scrollSpeed = 0.0f;
    /// <summary>
    /// Ring of the last four per-frame horizontal touch deltas, written at bufferIndex.
    /// </summary>
    private float[] buffer = new float[4];
    int bufferIndex = 0;

    /// <summary>
    /// Set only in Begin, so the first Begin rebuilds the items even after LoadContent has built
    /// them.
    /// </summary>
    bool menuBuilt = false;

    private Texture2D starTex;
    #endregion

    public Menu()
    {
      this._menuItems = new List<MenuItem>();
    }
    public override void Begin(GameTime gameTime)
    {
      _beginCount = 0;
      
      TouchPanel.EnabledGestures = GestureType.Flick | GestureType.HorizontalDrag | GestureType.Tap;
      // The first entry builds the items; later entries reapply player progress and sparkle newly
      // earned stars.
      if (!menuBuilt)
      {
        BuildMenu();
        menuBuilt = true;
      }
      else
      {
        UpdateMenu();
      }
      SetFlouToCorrectLevel();
    }

    void SetFlouToCorrectLevel()
    {
      _menuItems[Flou.Playerdata.Current.CurrentLevelId].IsFlouPresent = true;
    }

    public override void End(GameTime gameTime)
    {
    }

    /// <summary>
    /// Needs the textures from LoadContent. Every item starts disabled and is enabled only as the
    /// first level or as a passed or active one. An id in PassedLevelIds, ActiveLevelIds or
    /// CurrentLevelId with no matching item throws KeyNotFoundException.
    /// </summary>
    public void BuildMenu()
    {
      _menuItems.Clear();

      var levels = Flou.Storymode.LevelProvider.Levels;
      var dict = new Dictionary<int, MenuItem>();
      for (var i = 0; i < levels.Count; i++)
      {
        var level = levels[i];
        Texture2D t2d;
        switch(level.Gametype)
        {
          case GameType.Runner:
            t2d = _runnerLevelTexture;
          break;
          case GameType.Asteroid:
            t2d = _asteroidLevelTexture;
            break;
          case GameType.Build:
          t2d = _thirdModeLevelTexture;
          break;
         default:
        // A level of any other game type stops the build.
        throw new ArgumentOutOfRangeException();
        }
        var mi = new MenuItem(i, t2d);
        mi.starTex = starTex;
        mi.Position = LevelPositions[i];
        dict.Add(i, mi);
        mi.IsDisabled = true;
        _menuItems.Add(mi);
      }
      dict[0].IsDisabled = false;
      foreach (var levelId in Playerdata.Current.PassedLevelIds)
      {
        dict[levelId].IsCompleted = true;
        dict[levelId].IsDisabled = false;
      }
      foreach (var levelId in Playerdata.Current.ActiveLevelIds)
      {
        dict[levelId].IsActive = true;
        dict[levelId].IsDisabled = false;
      }
      // Star counts are matched to items by index; entries beyond the item count are ignored.
      for (var i = 0; i < Playerdata.Current.Stars.Count; i++)
      {
        if (dict.ContainsKey(i))
        {
          dict[i].stars = Playerdata.Current.Stars[i];
        }
      }

      dict[Playerdata.Current.CurrentLevelId].IsFlouPresent = true;

      _selectedMenuItem = dict[Playerdata.Current.CurrentLevelId];
      SelectedLevel = Flou.Storymode.LevelProvider.GetLevel(_selectedMenuItem.LevelId);
    }

    /// <summary>
    /// Flags are only ever set here, never cleared, so progress shown can only grow between visits.
    /// </summary>
    private void UpdateMenu() {
      foreach (var mi in _menuItems)
      {
        mi.IsFlouPresent = false;        
      }
      foreach (var levelId in Playerdata.Current.PassedLevelIds)
      {
        _menuItems[levelId].IsCompleted = true;
        _menuItems[levelId].IsDisabled = false;
      }
      foreach (var levelId in Playerdata.Current.ActiveLevelIds)
      {
        _menuItems[levelId].IsActive = true;
        _menuItems[levelId].IsDisabled = false;
      }
      // Unlike BuildMenu, this indexes items directly, so Stars must not have more entries than
      // there are items.
      for (var i = 0; i < Playerdata.Current.Stars.Count; i++)
      {
        var previousStars = _menuItems[i].stars;
        if (Playerdata.Current.Stars.Count > i) _menuItems[i].stars = Playerdata.Current.Stars[i];
        // One burst per newly earned star: going from 1 to 3 stars spawns two bursts along a 71
        // pixel span at the star row.
        for(var n = previousStars; n < _menuItems[i].stars; n++)
        {
          var sparkleStart = _menuItems[i].Position + _menuItems[i].CameraPosition + _menuItems[i].starOff - new Vector2(_menuItems[i].starAnimation.CurrentRectangle.Width/1.5f, _menuItems[i].starAnimation.CurrentRectangle.Height/2f - 15f);
          var sparkleEnd = sparkleStart + new Vector2(71f, 0f);
          _particle.spawn(sparkleStart, sparkleEnd, 80, 5, 3, 10, -1, -1, 2.0, 2.0, ParticleEngine.Type.DEFAULT);
        }
      }
      _menuItems[Playerdata.Current.CurrentLevelId].IsFlouPresent = true;
      _selectedMenuItem = _menuItems[Playerdata.Current.CurrentLevelId];
      SelectedLevel = Flou.Storymode.LevelProvider.GetLevel(_selectedMenuItem.LevelId);
    }
    public override void LoadContent()
    {
      // Starts the drag ring at zero so the first fling check sees no old motion.
      for (var i = 0; i < this.buffer.Length; i++) this.buffer[i] = 0;

      _flouTexture = Content.Load<Texture2D>("robo-60px");
      _bgTex = Content.Load<Texture2D>("asteroids-bg");
      _asteroidLevelTexture = Content.Load<Texture2D>("storymenusmash");
      _runnerLevelTexture = Content.Load<Texture2D>("storymenuflow");
      _thirdModeLevelTexture = Content.Load<Texture2D>("storymenubuild");
      _lineTexture = Content.Load<Texture2D>("storyline");
      starTex = Content.Load<Texture2D>("stars");
      // BuildMenu runs after the textures load because each item takes its level texture and
      // starTex.
      BuildMenu();

      TouchPanel.EnabledGestures = GestureType.Tap | GestureType.HorizontalDrag;
      // The particle engine must exist before Begin calls UpdateMenu, which spawns sparkles.
      _particle = new ParticleEngine();
      var ptex = new Dictionary<Flou.ParticleEngine.Type, Texture2D>();
      ptex.Add(ParticleEngine.Type.DEFAULT, Content.Load<Texture2D>("touch-particle"));
      _particle.initialize(ptex);
    }

    public override void Update(GameTime gameTime)
    {
      Vector2? touch = null;
      var xDelta = 0.0f;
      if (_beginCount > 10)
        _particle.update();
      else
        _beginCount++;
      var touchState = TouchPanel.GetState();
      // A single finger lifted close to where it went down is a tap; a longer movement is only a
      // drag.
      if (touchState.Count == 1 && touchState[0].State == TouchLocationState.Released && (_downPoint - touchState[0].Position).Length() < 50)
      {
        touch = touchState[0].Position;
      }
      else if (touchState.Count == 1 && touchState[0].State == TouchLocationState.Pressed)
      {
        _downPoint = touchState[0].Position;
      }
      if (touchState.Count == 0)
      {
        if (_deltaTime != null)
        {
          // Speed in pixels per thirtieth of a second: 300 pixels over 0.5 s gives 300 / 15 = 20
          // pixels per frame step.
          _scrollSpeed = (float)(_deltaDistance/(_deltaTime.Value.TotalSeconds*30));
          if (Math.Abs(_scrollSpeed) < 10)
            _scrollSpeed = 0;
          var bufferVal = 0.0f;
          for (var i = 0; i < this.buffer.Length; i++)
          {
            bufferVal += this.buffer[i];
            this.buffer[i] = 0;
          }
          // A fling also needs recent motion: if the last four deltas average under 10 pixels, the
          // finger had stopped before lifting and there is no inertia.
          if ((Math.Abs(bufferVal)/this.buffer.Length) < 10) _scrollSpeed = 0.0f;
        }
        _deltaTime = null;
        _deltaDistance = 0;
        _previousTouchPosition = null;
      }
      else if (touchState.Count >= 1)
      {
        if (_previousTouchPosition != null)
        {
          xDelta = (touchState[0].Position - _previousTouchPosition.Value).X;
          _deltaDistance += xDelta;
          var bufferVal = 0.0f;
          for (var i = 0; i < this.buffer.Length; i++)
          {
            bufferVal += this.buffer[i];
          }
          // A pause in the drag discards the distance gathered so far.
          if (Math.Abs(bufferVal) < 10) _deltaDistance = 0;
        }
        else
        {
          // First frame of a touch: no delta yet, and timing starts at zero.
          _deltaTime = new TimeSpan();
        }
        this.buffer[bufferIndex] = xDelta;
        bufferIndex = (bufferIndex + 1) % this.buffer.Length;
        _previousTouchPosition = touchState[0].Position;

        _deltaTime = _deltaTime + gameTime.ElapsedGameTime;
      }

      // While touched, the map follows the finger; after release, it glides at _scrollSpeed.
      if (touchState.Count == 0)
      {
        _cameraPosition.X += _scrollSpeed;
      }
      else
      {
        _cameraPosition.X += xDelta;
      }
      // Keeps the camera within [-1800, 0], so the map scrolls only to the left of its start.
      if (_cameraPosition.X >= 0)
      {
        _cameraPosition.X = 0;
      }
      else if (_cameraPosition.X <= -1800f)
      {
        _cameraPosition.X = -1800f;
      }
      // Friction: the speed loses a twentieth each frame and snaps to zero below 0.1.
      _scrollSpeed += (0 - _scrollSpeed)/20;
      if (Math.Abs(_scrollSpeed) < 0.1) _scrollSpeed = 0.0f;

      // Taps during a fast glide are ignored. In this branch, items are not given the new camera
      // position this frame.
      if (touch != null && Math.Abs(_scrollSpeed) < 10)
      {
        var previous = _selectedMenuItem;

        foreach (var menuItem in _menuItems)
        {
          menuItem.Update(gameTime, touch);
          if (menuItem.IsSelected)
          {
            // Only a tap on the level Flou already stands on starts it; the first tap on another
            // level just moves Flou there.
            if (SelectedLevel != null && SelectedLevel.Id == menuItem.LevelId && menuItem.IsFlouPresent)
            {
              GameStage stage;
              switch (SelectedLevel.Gametype) {
              case GameType.Asteroid:
                stage = GameStage.Asteroid;
                break;
              case GameType.Build:
                stage = GameStage.Thirdmode;
                break;
              case GameType.Runner:
                stage = GameStage.Runner;
                break;
              default:
                throw new ArgumentOutOfRangeException();
              }
              Game.GotoGamePart(stage, Flou.Storymode.LevelProvider.GenerateLevel(SelectedLevel));
            }
            SelectedLevel = Flou.Storymode.LevelProvider.GetLevel(menuItem.LevelId);
            _selectedMenuItem = menuItem;
            menuItem.IsFlouPresent = true;
          }
          else
          {
            menuItem.IsFlouPresent = false;
          }
        }

        // If no item was selected, Flou returns to the level it was on before the tap.
        if (_selectedMenuItem == previous) previous.IsFlouPresent = true;
      }
      else
      {
        foreach (var menuItem in _menuItems)
        {
          menuItem.CameraPosition = _cameraPosition;
          menuItem.Update(gameTime, touch);
        }
      }
      
    }

    public override void Draw(SpriteBatch spriteBatch, GameTime gameTime)
    {
      spriteBatch.Begin();
      // The background scrolls at a sixth of the camera speed for parallax.
      spriteBatch.Draw(_bgTex, _cameraPosition/6, Color.GhostWhite);
      foreach (var point in Lines)
      {
        // Lines touching the level Flou stands on are drawn white, all others gray.
        if (_menuItems[point.X].IsFlouPresent || _menuItems[point.Y].IsFlouPresent)
          PrimitiveHelper.DrawLine(spriteBatch, _menuItems[point.X].Position + _cameraPosition, _menuItems[point.Y].Position + _cameraPosition, _lineTexture, Color.White);
        else
          PrimitiveHelper.DrawLine(spriteBatch, _menuItems[point.X].Position + _cameraPosition, _menuItems[point.Y].Position + _cameraPosition, _lineTexture, Color.Gray);
      }
      foreach (var menuItem in _menuItems)
      {
        menuItem.Draw(spriteBatch, gameTime);
        if (menuItem.IsFlouPresent)
        {
          // Centers Flou horizontally on the item and half above the item's top edge.
          spriteBatch.Draw(_flouTexture, new Vector2(menuItem.Position.X + _cameraPosition.X - _flouTexture.Width/2, menuItem.Rectangle.Top - _flouTexture.Height/2), Color.White);
        }
      }
      spriteBatch.End();
      // Particles are drawn after this batch ends, on top of the map.
      _particle.draw(spriteBatch);
    }
    public override void Restart()
    {
      // With no selected level, the next tap only picks a level and never starts one.
      SelectedLevel = null;
    }
  }
}
