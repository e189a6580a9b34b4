/*
 * Runs the leaderboard panel that slides in from the right edge, the mirror of the settings panel.
 * It lists the chosen mode's board as rank, name and points, best first, read through the shared
 * leaderboard client the first time the board is shown after ResetScores. Reads answer on any
 * thread, so their results are handed over under a lock and only Update starts new reads. Taps on
 * the three tabs at the panel's foot switch the mode; dragging over the panel scrolls the list.
 */
using System;
using System.Collections.Generic;
using Common.Easing;
using Flou.Mogade;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Score = Mogade.Score;

namespace Flou.MainMenu
{
    public class Highscore
    {
        private const int ShowMoveTime = 400;
        /// <summary>
        /// The panel's distance from its shown place: 0 is fully shown on the right half and 410 is
        /// fully hidden off the right edge.
        /// </summary>
        private const int HiddenOffset = 410;
        private const int ListTop = 20;
        private const int ListBottom = 410;
        private const int TabWidth = 133;

        /// <summary>
        /// Indexed by GameType (Runner, Asteroid, Build), like the arrays below.
        /// </summary>
        private static readonly string[] ModeNames = { "Flow", "Smash", "Build" };

        /// <summary>
        /// Tab hit areas are in screen space like the settings panel's buttons. They sit at the
        /// foot of the panel because the menu's highscore button takes taps in its top-right
        /// corner.
        /// </summary>
        private static readonly Rectangle[] TabRectangles =
            {
                new Rectangle(400, 420, TabWidth, 60),
                new Rectangle(400 + TabWidth, 420, TabWidth, 60),
                new Rectangle(400 + 2 * TabWidth, 420, 800 - 400 - 2 * TabWidth, 60)
            };

        private readonly object _lock = new object();
        /// <summary>
        /// A board's scores, null while not loaded; _loading and _failed tell why.
        /// </summary>
        private readonly IList<Score>[] _boards = new IList<Score>[3];
        private readonly bool[] _loading = new bool[3];
        private readonly bool[] _failed = new bool[3];

        private GameType _mode;
        private float _scroll;
        private Vector2? _lastTouch;
        private double _movementTime;
        private float _offset = HiddenOffset;
        private bool _ismoving;

        private Texture2D _background;
        private Texture2D _pixel;
        private SpriteFont _font;

        public bool IsVisible { get; set; }

        public void LoadContent(ContentManager content, GraphicsDevice graphicsDevice)
        {
            _background = content.Load<Texture2D>("Highscore\\highscorebg");
            _font = content.Load<SpriteFont>("Highscore//scoreFont");
            _pixel = new Texture2D(graphicsDevice, 1, 1);
            _pixel.SetData(new[] { Color.White });
        }

        public void Show()
        {
            lock (_lock)
            {
                // A board that failed is read again when the panel is shown again.
                Array.Clear(_failed, 0, _failed.Length);
            }
            IsVisible = true;
            _ismoving = true;
        }

        /// <summary>
        /// Opens on the given mode's board, e.g. after a score of that mode was saved.
        /// </summary>
        public void Show(GameType gameType)
        {
            _mode = gameType;
            _scroll = 0;
            Show();
        }

        public void Hide()
        {
            IsVisible = false;
            _ismoving = true;
        }

        /// <summary>
        /// Forgets all boards, so each is read again when it is next shown.
        /// </summary>
        public void ResetScores()
        {
            lock (_lock)
            {
                Array.Clear(_boards, 0, _boards.Length);
                Array.Clear(_loading, 0, _loading.Length);
                Array.Clear(_failed, 0, _failed.Length);
            }
        }

        public void Update(GameTime gameTime, Point? tap, Vector2? touchPosition)
        {
            if (_ismoving)
                _movementTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            else
            {
                _movementTime = 0;
            }
            // The time is held at the slide's length so the curves end exactly at their targets.
            var time = (float)Math.Min(_movementTime, ShowMoveTime);

            if (IsVisible)
            {
                if (_offset > 0)
                    _offset = Math.Max(0, 400 - Quartic.EaseIn(time, 0, 400, ShowMoveTime));
                else
                    _ismoving = false;

                if (tap.HasValue)
                {
                    for (int i = 0; i < TabRectangles.Length; i++)
                    {
                        if (TabRectangles[i].Contains(tap.Value))
                        {
                            _mode = (GameType)i;
                            _scroll = 0;
                            lock (_lock)
                            {
                                _failed[i] = false;
                            }
                        }
                    }
                }

                // A touch moving over the panel scrolls the list with it.
                if (touchPosition.HasValue && _lastTouch.HasValue && touchPosition.Value.X >= 400)
                {
                    _scroll += _lastTouch.Value.Y - touchPosition.Value.Y;
                }

                lock (_lock)
                {
                    var board = (int)_mode;
                    if (_boards[board] == null && !_loading[board] && !_failed[board])
                        Read(board);
                    var count = _boards[board] == null ? 0 : _boards[board].Count;
                    _scroll = MathHelper.Clamp(_scroll, 0, Math.Max(0, count * _font.LineSpacing - (ListBottom - ListTop)));
                }
            }
            else
            {
                if (_offset < HiddenOffset)
                    _offset = Quartic.EaseOut(time, 0, HiddenOffset, ShowMoveTime);
                else
                    _ismoving = false;
            }
            _lastTouch = touchPosition;
        }

        /// <summary>
        /// Starts reading a board; called under the lock. The answer may come at once or later on
        /// another thread.
        /// </summary>
        private void Read(int board)
        {
            _loading[board] = true;
            string key = board == (int)GameType.Runner ? MogadeConnection.FlowLeaderBoardKey
                       : board == (int)GameType.Asteroid ? MogadeConnection.AsteroidLeaderBoardKey
                       : MogadeConnection.BuildLeaderBoardKey;
            try
            {
                MogadeConnection.GetInstance().GetLeaderboard(key, r =>
                {
                    lock (_lock)
                    {
                        _loading[board] = false;
                        if (r != null && r.Success)
                            _boards[board] = r.Data;
                        else
                            _failed[board] = true;
                    }
                });
            }
            catch
            {
                _loading[board] = false;
                _failed[board] = true;
            }
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            if (_offset >= HiddenOffset)
                return;

            var left = 400 + _offset;
            // The right half of the background art is the panel.
            spriteBatch.Draw(_background, new Vector2(left, 0),
                             new Rectangle(_background.Width / 2, 0, _background.Width / 2, _background.Height), Color.White);

            for (int i = 0; i < TabRectangles.Length; i++)
            {
                var tab = TabRectangles[i];
                tab.X += (int)_offset;
                if (i == (int)_mode)
                    spriteBatch.Draw(_pixel, tab, Color.White * 0.25f);
                var size = _font.MeasureString(ModeNames[i]);
                spriteBatch.DrawString(_font, ModeNames[i], new Vector2(tab.Center.X - size.X / 2, tab.Center.Y - size.Y / 2),
                                       i == (int)_mode ? Color.White : Color.Gray);
            }

            IList<Score> scores;
            bool failed;
            lock (_lock)
            {
                scores = _boards[(int)_mode];
                failed = _failed[(int)_mode];
            }

            if (scores == null || scores.Count == 0)
            {
                var text = failed ? "Could not load the leaderboard." : scores == null ? "Loading..." : "No scores yet.";
                spriteBatch.DrawString(_font, text, new Vector2(left + 20, ListTop), Color.White);
                return;
            }

            // Only rows wholly inside the list area are drawn, since the shared sprite batch
            // cannot clip.
            for (int i = 0; i < scores.Count; i++)
            {
                var y = ListTop + i * _font.LineSpacing - _scroll;
                if (y < ListTop || y + _font.LineSpacing > ListBottom)
                    continue;
                var points = scores[i].Points.ToString("N0");
                var pointsLeft = left + 380 - _font.MeasureString(points).X;
                // A long name is shortened so it ends before the points.
                var name = scores[i].UserName;
                while (name.Length > 0 && left + 80 + _font.MeasureString(name).X > pointsLeft - 10)
                    name = name.Substring(0, name.Length - 1);
                spriteBatch.DrawString(_font, (i + 1) + ".", new Vector2(left + 20, y), Color.White);
                spriteBatch.DrawString(_font, name, new Vector2(left + 80, y), Color.White);
                spriteBatch.DrawString(_font, points, new Vector2(pointsLeft, y), Color.White);
            }
        }
    }
}
