/*
 * Runs a vertical cave game on a yellow layer. Every 0.85 s RunGameLogic emits one row of 64-pixel
 * blocks with a gap of hole columns, whose left edge drifts back and forth; a bomb or gold is
 * sometimes dropped into the gap, and after 500 rows a closing row of EndGold tiles is added.
 * Spawned objects report collisions and taps through events, and the handlers here add score,
 * remove the object or cost a ship. Tapping a bomb or gold fires a bullet whose hit is checked 0.5
 * s later, and IsExploding lets only one shot or explosion run at a time. AddedToScene lays out
 * the screen and starts the schedule; game over or reaching the end shows a start-again label
 * whose touch resets the run state and reschedules.
 */
using CocosSharp;
using CaveExplorerAndroid.Entities;
using System.Collections.Generic;
using DesktopBridge;

namespace CaveExplorer
{
	public class IntroLayer : CCLayerColor
    {
        #region Fields
        /// <summary>
        /// Given as VelocityY to every spawned row object, and also used as a pixel offset below
        /// the top edge when a new ship spawns.
        /// </summary>
        const float Speed = 75f;
        /// <summary>
        /// Number of rows after which the end row is built; it doubles as the tag of the EndGold
        /// tiles so that HandleInput removes exactly those.
        /// </summary>
        const int intEndSteps = 500;
        Helpers helpers = new Helpers();
        bool isUwp = false;
        int ShipsLeft = 3;
        int score = 100;
        /// <summary>
        /// Grid cell size in pixels: column counts are multiplied by it, and row objects are
        /// centred at size / 2 within their cell.
        /// </summary>
        int size = 64;
        /// <summary>
        /// Width of the gap in columns. It is clamped so that at least three columns stay for
        /// walls, and it narrows by one every StepUp rows down to 5.
        /// </summary>
        int hole = 4;
        /// <summary>
        /// +1 or -1: the amount lastLeft moves each row. It is flipped when the gap reaches either
        /// wall.
        /// </summary>
        int direction = 1;
        int level = 1;
        int startY = 100;
        CCLabel label;
        CCLabel infoLabel;
        CCLabel hsLabel;
        CCLabel startLabel;
        CCLabel startAgainLabel;
        Ship ship;
        Block block;
        Bullet bullet;
        CCSprite shipSprite1;
        CCSprite shipSprite2;
        CCSprite shipSprite3;
        /// <summary>
        /// Width, in columns, of the left wall of the last generated row.
        /// </summary>
        int lastLeft;
        int blockCount;
        int maxLeft;
        int startRight;
        int heightCount;
        int widthCount;
        int MaxX;
        /// <summary>
        /// Set to 150 below the top of the screen; the ship earns per-row points only below it, and
        /// the life icons sit 92 above it.
        /// </summary>
        int MaxY;
        int stepY;
        int totalLength;
        int minLeft;
        int minRight;
        /// <summary>
        /// Rows between narrowing steps of the hole, drawn from 30 to 60 per run; half of it is the
        /// interval for raising the bomb and gold chance.
        /// </summary>
        int StepUp;
        /// <summary>
        /// True while a tapped shot is in flight or an explosion is being handled; the tap and
        /// ship-collision handlers do nothing while it is set.
        /// </summary>
        bool IsExploding;
        int screenHeight;
        CCMoveTo moveBullet;
        Bomb tappedBomb;
        Gold tappedGold;
        CCDrawNode topRect;
        int highscore = 0;
        bool IsStartLabel;
        /// <summary>
        /// Upper bound of the per-row roll: 0 spawns a bomb, 1 spawns gold, anything else spawns
        /// nothing. Lowering it toward 2 makes both more likely.
        /// </summary>
        int maxRandomBomb;
        bool IsLastRun;
        EndGold EndGold;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Only builds the nodes; they are added and placed in AddedToScene, once the visible
        /// bounds are known.
        /// </summary>
        public IntroLayer() : base(CCColor4B.Yellow)
        {
            label = new CCLabel("Get to the bottom", "fonts/MarkerFelt", 22, CCLabelFormat.SpriteFont)
            { Color = CCColor3B.Red };
            infoLabel = new CCLabel("", "fonts/MarkerFelt", 22, CCLabelFormat.SpriteFont)
            { Color = CCColor3B.Red };
            hsLabel = new CCLabel("High score = ", "fonts/MarkerFelt", 22, CCLabelFormat.SpriteFont)
            { Color = CCColor3B.Red };
            startLabel = new CCLabel("Shoot them all, hit gold. Avoid wall or bomb!", "fonts/MarkerFelt", 22, CCLabelFormat.SpriteFont)
            { Color = CCColor3B.Red };
            startAgainLabel = new CCLabel("---START AGAIN---", "fonts/MarkerFelt", 22, CCLabelFormat.SpriteFont)
            { Color = CCColor3B.Blue };
            topRect = new CCDrawNode();
            ship = new Ship();
            shipSprite1 = new CCSprite("ship");
            shipSprite2 = new CCSprite("ship");
            shipSprite3 = new CCSprite("ship");
            bullet = new Bullet();
        }
        #endregion Constructors

        /// <summary>
        /// Builds one row: left wall blocks from column 0, then the gap, then right wall blocks
        /// flush with MaxX, so left + hole + right = widthCount. Example with widthCount 15, hole 8
        /// and maxLeft 3 on a 960-wide screen: left blocks at x 32, 96, 160; startRight is 4,
        /// giving right blocks at 928, 864, 800, 736.
        /// </summary>
        void RunGameLogic(float frameTimeInSeconds)
        {
            // The row built on this tick is the last one: bombs and gold stop, and the EndGold row
            // is added below it.
            if (totalLength >= intEndSteps)
            {
                IsLastRun = true;
            }
            // minLeft and minRight of 1 keep at least one wall column on each side before the
            // direction flips.
            minLeft = 1;
            // Removes the instruction label once, when totalLength first reaches 5.
            if (IsStartLabel == false && totalLength != 0 && totalLength % 5 == 0)
            {
                RemoveChild(startLabel, true);
                startLabel.Dispose();
                IsStartLabel = true;
            }
            // Every StepUp rows the gap narrows by one column, never below 5.
            if (totalLength != 0 && totalLength % StepUp == 0 && hole > 5)
            {
                hole--;
            }
            minRight = minLeft;
            // With widthCount 15 and hole 8, the wall flips when lastLeft is 1 or at least 6.
            // maxLeft therefore stays within 1 to 6, and the right wall keeps at least one column.
            if (lastLeft <= minLeft || lastLeft + hole + minRight >= widthCount)
            {
                //need to turn around
                direction = -direction;
            }

            //introduce new ones left
            maxLeft = lastLeft + direction;
            lastLeft = maxLeft;
            //generate left blocks
            for (int i = size / 2; i <= maxLeft * size; i += size)
            {
                // Rows start at y -32, half a cell below y 0, and are given upward velocity.
                block = new Block()
                { PositionX = i, PositionY = -32, VelocityY = Speed
                  , HeightParent = screenHeight
                };
                // Each block reports hits through events, and the layer does the scoring and
                // removal.
                block.IsColidedWithShip += Block_IsColidedWithShip;
                block.IsColidedWithBullet += Block_IsColidedWithBullet;

                AddChild(block);
            }

            //introduce new random in hole
            if (totalLength != 0 && totalLength % (StepUp / 2) == 0 && maxRandomBomb > 2)
            {
                // Every StepUp / 2 rows the roll's upper bound drops by one, to no less than 2.
                maxRandomBomb--;
            }

            int newObject = CCRandom.GetRandomInt(0, maxRandomBomb);
            if (newObject == 0 && IsLastRun == false)
            {//boom
                var bomb = new Bomb()
                {
                    PositionX = maxLeft * size + CCRandom.GetRandomInt(0, hole) * size + size / 2,
                    PositionY = -size / 2,
                    VelocityY = Speed,
                    BlockHeightParent = MaxY
                };
                // A bomb touching the ship costs a ship through the same handler as a wall block.
                bomb.IsColidedWithShip += Block_IsColidedWithShip;
                bomb.IsColidedWithBullet += Bomb_IsColidedWithBullet;
                bomb.IsTapped += Bomb_IsTapped;
                AddChild(bomb);
            }

            if (newObject == 1 && IsLastRun == false)
            {//gold
                var gold = new Gold()
                {
                    PositionX = maxLeft * size + CCRandom.GetRandomInt(0, hole) * size + size / 2,
                    PositionY = -size / 2,
                    VelocityY = Speed,
                    BlockHeightParent = MaxY
                };
                // Gold touching the ship pays instead of costing a ship.
                gold.IsColidedWithShip += Gold_IsColidedWithShip;
                gold.IsColidedWithBullet += Gold_IsColidedWithBullet;
                gold.IsTapped += Gold_IsTapped;
                AddChild(gold);
            }

            //generate remaining right blocks
            startRight = widthCount - maxLeft - hole;
            // Counts down from the rightmost cell centre, and the bound stops it after startRight
            // blocks.
            for (int i = MaxX - size / 2; i >= MaxX - startRight * size + size / 2; i -= size)
            {
                block = new Block()
                {
                    PositionX = i,
                    PositionY = -32,
                    VelocityY = Speed,
                    HeightParent = screenHeight
                };
                block.IsColidedWithShip += Block_IsColidedWithShip;
                block.IsColidedWithBullet += Block_IsColidedWithBullet;
                AddChild(block);
            }

            // Each row that the ship spends below MaxY adds level * 10 points and clears any
            // message.
            if (ship.Position.Y < MaxY)
            {
                score += level * 10;
                label.Text = string.Format("score = {0}", score);

                infoLabel.Text = string.Empty;
            }
            totalLength++;
            if (IsLastRun == true)
            {
                //generate bottom Endblock
                int i = size / 2;
                // Fills the full width with EndGold tiles one cell below the last row (y -96 with
                // size 64), so they follow it up. The schedule then stops, so no rows come after
                // them.
                while (i <= MaxX - size / 2)
                {
                    EndGold = new EndGold
                    {
                        PositionX = i,
                        PositionY = -32 - size,
                        VelocityY = Speed,
                        BlockHeightParent = screenHeight
                    };
                    EndGold.IsColidedWithShip += EndGold_IsColidedWithShip;
                    AddChild(EndGold);
                    // Tagged with intEndSteps so that a restart can remove them.
                    EndGold.Tag = intEndSteps;
                    i += size;

                }
                Unschedule(RunGameLogic);
            }
        }

        private void Bomb_IsColidedWithBullet(object sender, System.EventArgs e)
        {
            var _bomb = (Bomb)sender;
            // A bomb that a tapped bullet is already flying at is left for CheckArrivalToBomb, so
            // it does not score twice.
            if (_bomb.Tapped == false)
            {
                score += 10;
                label.Text =string.Format("score: {0}", score);
                ExplodeText(_bomb.Position, 2, "+10");
                _bomb.RemoveFromParent(true);
                _bomb.Dispose();
            }
        }

        /// <summary>
        /// Same rule as for bombs: gold already targeted by a tap is left to CheckArrivalToGold.
        /// </summary>
        private void Gold_IsColidedWithBullet(object sender, System.EventArgs e)
        {
            var _gold = (Gold)sender;
            if (_gold.Tapped == false)
            {
                score += 10;
                label.Text = string.Format("score: {0}", score);
                ExplodeText(_gold.Position, 2, "+10");
                _gold.RemoveFromParent(true);
                _gold.Dispose();
            }
        }

        /// <summary>
        /// Wall blocks have no tap path, so every bullet hit scores 10 and removes the block.
        /// </summary>
        private void Block_IsColidedWithBullet(object sender, System.EventArgs e)
        {
            score += 10;
            label.Text = string.Format("score: {0}", score);
            var _block = (Block)sender;
            ExplodeText(_block.Position, 2, "+10");
            _block.RemoveFromParent(true);
            _block.Dispose();
        }

        /// <summary>
        /// Reaching the end row awards 1000 and records a new high score. The rows were already
        /// unscheduled when the end row was built, so only the restart label is left to show.
        /// </summary>
        void EndGold_IsColidedWithShip(object sender, System.EventArgs e)
        {
            infoLabel.Text = "You have reached gold bottom!";
            ExplodeText(infoLabel.Position, 2, "+1000");
            score += 1000;
            label.Text = string.Format("score: {0}", score);
            if (score>highscore)
            {
                highscore = score;
                if (!isUwp)
                {
                    // Persisted under the key "highscore", the same key AddedToScene reads at
                    // start.
                    CCUserDefault.SharedUserDefault.SetIntegerForKey("highscore", highscore);
                    // Flush writes the stored values out so that they survive a restart of the
                    // app.
                    CCUserDefault.SharedUserDefault.Flush();
                }
                hsLabel.Text = string.Format("High score = {0}", highscore.ToString());
                ExplodeText(startLabel.Position, 4, "New High Score!!");

            }
            ShowStartAgainButton();
        }

        void ShowStartAgainButton()
        {
            startAgainLabel.PositionX = VisibleBoundsWorldspace.Center.X;
            startAgainLabel.PositionY = VisibleBoundsWorldspace.Center.Y + 130;
            startAgainLabel.ZOrder = 120;
            startAgainLabel.Visible = true;
            // The label and its touch listener are added the first time only; later the button is
            // shown again. HandleInput ignores touches while the button label is hidden.
            if (startAgainLabel.Parent == this)
                return;
            AddChild(startAgainLabel);

            var touchListener = new CCEventListenerTouchAllAtOnce
            {
                OnTouchesEnded = HandleInput
            };
            AddEventListener(touchListener, this);
        }

        /// <summary>
        /// A touch within 128 of the visible start-again label restarts the game. It clears the
        /// EndGold row and resets the values AddedToScene set at first start, with a new StepUp,
        /// starting column and direction.
        /// </summary>
        void HandleInput(List<CCTouch> touches, CCEvent touchEvent)
        {
            if (startAgainLabel.Visible && touches.Count > 0)
            {
                if (startAgainLabel.Position.IsNear(touches[0].Location, 128))
                {
                    startAgainLabel.Visible = false;
                    RemoveAllChildrenByTag(intEndSteps, true);
                    ShipsLeft = 3;
                    score = 100;
                    hole = 8;
                    // Same clamp as in AddedToScene: on a 10-column screen, hole becomes 7.
                    if (hole >= widthCount - 2)
                    {
                        hole = widthCount - 3;
                    }
                    StepUp = CCRandom.GetRandomInt(30, 60);
                    maxRandomBomb = 4;
                    // With 15 columns and hole 8, the left wall starts with a width drawn from 2
                    // to 5.
                    lastLeft = CCRandom.GetRandomInt(2, widthCount - hole - 2);
                    ship.PositionX = VisibleBoundsWorldspace.Center.X;
                    ship.PositionY = VisibleBoundsWorldspace.Center.Y;


                    if (CCRandom.GetRandomFloat(0, 1) >= 0.5)
                    {
                        direction = 1;
                    }
                    else
                    {
                        direction = -1;
                    }
                    totalLength = 0;
                    IsLastRun = false;
                    ship.Visible = true;
                    // Rows resume at the same 0.85 s rate as the first run.
                    Schedule(RunGameLogic, 0.85f);
                }
            }
        }
        void Gold_IsTapped(object sender, System.EventArgs e)
        {
            // A shot is taken only when no other shot or explosion is running and the ship is
            // below the top panel. IsExploding serializes the shots; each shot has a bullet of its
            // own, and one left from an earlier shot goes first.
            if (IsExploding == false && ship.PositionY < screenHeight - 110)
            {
                // Set first, so a second tap during this shot is ignored.
                IsExploding = true;
                tappedGold = (Gold)sender; tappedGold.Tapped = true;
                // Clears any node tagged 123 before the new bullet is added.
                RemoveAllChildrenByTag(123, true);
                bullet = new Bullet();
                bullet.Position = ship.Position;
                AddChild(bullet);
                //Do math
                var distY = (int)(ship.PositionY - tappedGold.PositionY);
                var distX = (int)(ship.PositionX - tappedGold.PositionX);
                var middleMod = (int)(System.Math.Sqrt(System.Math.Pow(distY, 2) + System.Math.Pow(distX, 2)) / 8);
                var targetPos = tappedGold.Position;
                targetPos.Y += middleMod;
                moveBullet = new CCMoveTo(0.5f, targetPos);
                bullet.RunActionAsync(moveBullet);
                // The delay of 0.5 s equals the CCMoveTo duration, so the check runs when the move
                // should have finished.
                ScheduleOnce(CheckArrivalToGold, 0.5f);
            }
        }

        /// <summary>
        /// A hit counts only if the bullet ended within 15 of the aimed point. On a miss nothing is
        /// removed, and the gold keeps Tapped set, so later bullet collisions with it score
        /// nothing. IsExploding is cleared either way, which also undoes the flag set inside
        /// Explode.
        /// </summary>
        private void CheckArrivalToGold(float frameTimeInSeconds)
        {
            if (bullet.Position.IsNear(moveBullet.PositionEnd, 15))
            {
                Explode(tappedGold.Position);
                score += 50;
                label.Text = string.Format("score: {0}", score);
                ExplodeText(tappedGold.Position, 2, "+ 50");
                tappedGold.RemoveFromParent(true);
                tappedGold.Dispose();
                bullet.Dispose();
                RemoveAllChildrenByTag(123, true);
            }

            IsExploding = false;
        }


        /// <summary>
        /// Mirrors Gold_IsTapped for bombs; a shot bomb pays the same 50 as gold.
        /// </summary>
        void Bomb_IsTapped(object sender, System.EventArgs e)
        {
            if (IsExploding == false && ship.PositionY < screenHeight-110)
            {
                IsExploding = true;
                tappedBomb = (Bomb)sender; tappedBomb.Tapped = true;
                RemoveAllChildrenByTag(123, true);
                bullet = new Bullet();
                bullet.Position = ship.Position;
                AddChild(bullet);
                //Do math
                var distY = (int)(ship.PositionY - tappedBomb.PositionY);
                var distX = (int)(ship.PositionX - tappedBomb.PositionX);
                var middleMod = (int)(System.Math.Sqrt(System.Math.Pow(distY, 2) + System.Math.Pow(distX, 2)) / 8);
                var targetPos = tappedBomb.Position;
                targetPos.Y += middleMod;
                moveBullet = new CCMoveTo(0.5f, targetPos);
                bullet.RunActionAsync(moveBullet);
                ScheduleOnce(CheckArrivalToBomb, 0.5f);
            }
        }

        /// <summary>
        /// Same arrival test and cleanup as CheckArrivalToGold.
        /// </summary>
        private void CheckArrivalToBomb(float frameTimeInSeconds)
        {
            if (bullet.Position.IsNear(moveBullet.PositionEnd, 15))
            {
                Explode(tappedBomb.Position);
                score += 50;
                label.Text = string.Format("score: {0}", score);
                ExplodeText(tappedBomb.Position, 2, "+ 50");
                tappedBomb.RemoveFromParent(true);
                tappedBomb.Dispose();
                bullet.Dispose();
                RemoveAllChildrenByTag(123, true);
            }

            IsExploding = false;
        }

        /// <summary>
        /// Collecting gold with the ship pays 100. The collision is ignored while a shot or
        /// explosion is running.
        /// </summary>
        void Gold_IsColidedWithShip(object sender, System.EventArgs e)
        {
            if (IsExploding == false)
            {
                score += 100;
                label.Text = string.Format("score: {0}", score);
                var _gold = (Gold)sender;
                ExplodeText(_gold.Position, 2, "+100");
                _gold.RemoveFromParent(true);
                _gold.Dispose();
            }
        }

        /// <summary>
        /// Used by wall blocks and bombs. It destroys the ship, hides one life icon and respawns a
        /// ship near the top. With ShipsLeft at 3, the icon at x 160 goes first, then the one at
        /// 96, then the one at 32.
        /// </summary>
        void Block_IsColidedWithShip(object sender, System.EventArgs e)
        {
            if (IsExploding  == false)
            {
                Explode(ship.Position);
                ship.RemoveFromParent(true);
                ship.Dispose();
                switch (ShipsLeft)
                {
                    case 1:
                        shipSprite1.Visible = false;
                        break;
                    case 2:
                        shipSprite2.Visible = false;
                        break;
                    case 3:
                        shipSprite3.Visible = false;
                        break;
                    default:
                        System.Console.WriteLine("Default case");
                        break;
                }
                ShipsLeft--;
                // A new Ship node replaces the disposed one. It is placed Speed pixels under the
                // top edge and drawn above the rows.
                ship = new Ship()
                {
                    PositionX = VisibleBoundsWorldspace.Center.X,
                    PositionY = VisibleBoundsWorldspace.MaxY - Speed
                };
                AddChild(ship);
                ship.ZOrder = 100;
                // Last ship lost: records the high score, readies the life icons for the next run,
                // stops row generation and clears nodes tagged 100 and 123. It then hides the
                // fresh ship and shows the restart label.
                if (ShipsLeft == 0)
                {
                    infoLabel.Text = string.Format("Game over!! score: {0}", score);

                    if (score > highscore)
                    {
                        highscore = score;
                        //store highscore
                        if (!isUwp)
                        {
                            CCUserDefault.SharedUserDefault.SetIntegerForKey("highscore", highscore);
                            CCUserDefault.SharedUserDefault.Flush();
                        }

                        hsLabel.Text = string.Format("High score = {0}", highscore.ToString());
                        ExplodeText(startLabel.Position, 2, "New High Score!!");

                    }
                    ShipsLeft = 3;
                    shipSprite1.Visible = true;
                    shipSprite2.Visible = true;
                    shipSprite3.Visible = true;
                    Unschedule(RunGameLogic);
                    RemoveAllChildrenByTag(100, true);
                    RemoveAllChildrenByTag(123, true);
                    ship.Visible = false;
                    ShowStartAgainButton();
                }
                else
                {
                    label.Text = string.Format("score: {0}", score);
                }
                // Clears the flag that Explode set, so that the next hit or tap is handled.
                IsExploding = false;
            }
        }

        /// <summary>
        /// Sets IsExploding as a side effect, and each caller clears it afterwards. The 10-particle
        /// emitter removes itself when finished.
        /// </summary>
        void Explode(CCPoint pt)
        {
            IsExploding = true;
            var emitter = new CCParticleExplosion(pt)
            { TotalParticles = 10, AutoRemoveOnFinish = true };
            AddChild(emitter);
        }

        /// <summary>
        /// Shows a FlyingLabel with the text for the given time at pt; ZOrder 5 draws it at the top
        /// panel's level.
        /// </summary>
        void ExplodeText(CCPoint pt, float time, string text)
        {
            var expText = new FlyingLabel(text, time) { Position = pt, ZOrder = 5 };
            AddChild(expText);
        }

        /// <summary>
        /// Layout needs VisibleBoundsWorldspace, so sizing and placement happen here, after the
        /// layer is in a scene. Example on a 960 x 640 screen: widthCount 15, heightCount 10, MaxY
        /// 490, the top panel from 498 to 640, and life icons at y 582.
        /// </summary>
        protected override void AddedToScene()
        {
            base.AddedToScene();


            AddChild(label);
            AddChild(infoLabel);
            AddChild(hsLabel);
            AddChild(topRect);
            AddChild(startLabel);
            AddChild(ship);
            AddChild(shipSprite1);
            AddChild(shipSprite2);
            AddChild(shipSprite3);

            stepY = (int)VisibleBoundsWorldspace.MaxY / 128;

            heightCount = (int)(VisibleBoundsWorldspace.MaxY / size);
            widthCount = (int)(VisibleBoundsWorldspace.MaxX / size);
            hole = 8;
            // Keeps widthCount - hole at least 3 so that the walls fit; on 10 columns, hole
            // becomes 7.
            if (hole >= widthCount - 2)
            {
                hole = widthCount - 3;
            }
            blockCount = heightCount * widthCount;


            startY = (int)(VisibleBoundsWorldspace.MaxY / 3);
            label.AnchorPoint = CCPoint.AnchorLowerLeft;
            label.PositionX = VisibleBoundsWorldspace.Center.X + 10;
            label.PositionY = VisibleBoundsWorldspace.MaxY - 42;
            label.ZOrder = 100;
            hsLabel.AnchorPoint = CCPoint.AnchorLowerLeft;
            hsLabel.PositionX = VisibleBoundsWorldspace.Center.X + 10;
            hsLabel.PositionY = label.PositionY - 32;
            hsLabel.ZOrder = 100;
            // When isUwp is set, the high score is neither loaded nor stored, and its label stays
            // hidden.
            if (isUwp)
            {
                highscore = 0;
                hsLabel.Visible = false;
            }
            else
            {
                highscore = CCUserDefault.SharedUserDefault.GetIntegerForKey("highscore", 0);
            }
            hsLabel.Text = string.Format("High score = {0}", highscore.ToString());
            infoLabel.PositionX = VisibleBoundsWorldspace.Center.X;
            infoLabel.PositionY = VisibleBoundsWorldspace.Center.Y;
            infoLabel.ZOrder = 100;
            // Skipped once the start label has been removed and disposed.
            if (IsStartLabel == false)
            {
                startLabel.LineBreak = CCLabelLineBreak.CharacterWrap;
                startLabel.Dimensions = new CCSize(VisibleBoundsWorldspace.MaxX - 240, 60);
                startLabel.VerticalAlignment = CCVerticalTextAlignment.Center;
                startLabel.HorizontalAlignment = CCTextAlignment.Center;
                startLabel.PositionX = VisibleBoundsWorldspace.Center.X;
                startLabel.PositionY = VisibleBoundsWorldspace.Center.Y + 100;
                startLabel.ZOrder = 120;
            }

            ship.PositionX = VisibleBoundsWorldspace.Center.X;
            ship.PositionY = VisibleBoundsWorldspace.Center.Y;
            ship.ZOrder = 100;
            StepUp = CCRandom.GetRandomInt(30, 60);
            MaxY = (int)(VisibleBoundsWorldspace.MaxY) - 150;
            MaxX = (int)VisibleBoundsWorldspace.MaxX;
            screenHeight = (int)VisibleBoundsWorldspace.MaxY;

            shipSprite1.PositionX = 32;
            shipSprite1.PositionY = MaxY + 92;
            shipSprite1.Tag = 1;
            shipSprite1.ZOrder = 100;

            shipSprite2.PositionX = 96;
            shipSprite2.PositionY = MaxY + 92;
            shipSprite2.Tag = 2;
            shipSprite2.ZOrder = 100;

            shipSprite3.PositionX = 160;
            shipSprite3.PositionY = MaxY + 92;
            shipSprite3.Tag = 3;
            shipSprite3.ZOrder = 100;

            // Top panel: a yellow rectangle over the top 142 pixels, drawn behind the labels and
            // icons (ZOrder 5 against 100).
            CCRect cpRect = new CCRect(0, screenHeight - 142, MaxX, 142);
            topRect.Color = CCColor3B.Yellow;
            topRect.UpdateColor();
            topRect.DrawRect(cpRect);
            topRect.ZOrder = 5;
            maxRandomBomb = 4;
            lastLeft = CCRandom.GetRandomInt(2, widthCount - hole - 2);
            if (CCRandom.GetRandomFloat(0, 1) >= 0.5)
            {
                direction = 1;
            }
            else
            {
                direction = -1;
            }
            // One row every 0.85 s. With Speed 75, 0.85 × 75 ≈ 64, about one cell, so if VelocityY
            // is per second each row rises roughly one block height before the next appears.
            Schedule(RunGameLogic, 0.85f);
        }
    }
}
