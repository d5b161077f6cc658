/*
 * An upgrade screen that shows one upgradeable item at a time as a three-layer page and lets the
 * player page through unlocked items, buy the next level, or leave. The constructor builds two
 * pages of three offscreen layers each; group_1 shows the selected item and group_2 briefly holds
 * the previous item while it slides out during a switch. Key presses and hotspot clicks drive a
 * small state machine held in `state`. A switch ends when group_1's MoveTo reports Stop through
 * motionEvent, which restores input. Buying deducts cash, upgrades the item, saves, and redraws
 * the visible page and buttons.
 */
using System;

using com.alremex.generic;
using com.alremex.meat;
using com.alremex.meat.gameutil;
using com.alremex.meat.motion;

using com.galvetia.genericarcade;

namespace com.alremex.jbj
{
	/// <summary>
	/// Acts as its own SpriteObserver so that group_1's motion events and the arrow hotspots'
	/// pointer events come back to this dialog.
	/// </summary>
	public class Upgrades : InGameDialog,
	                        SpriteObserver
	{
		/// <summary>
		/// Shared by all instances and built once in the static constructor; RenderText draws
		/// actor_coin beside the upgrade cost.
		/// </summary>
		public static Actor actor_large_weapon_icons;
		public static Actor actor_coin;
		
		private ParagraphFormat format_title;
		private ParagraphFormat format_dialog_text;
		
		private GraphicalFont font_title;
		
		private DrawableGraphicalText dtext_title;
		
		private Sprite sprite_title_text;
		private Sprite sprite_left_arrow;
		private Sprite sprite_right_arrow;
		
		/// <summary>
		/// Six parallel arrays, one entry per layer: indices 0-2 make up group_1's page and 3-5
		/// make up group_2's. Within each page, offset 0 holds connectors, offset 1 holds boxes and
		/// offset 2 holds text.
		/// </summary>
		private Image[] image_offscreen;
		private Graphics[] graphics_offscreen;
		private TeleportShaderSprite[] sprite_offscreen;
		
		private DrawableGraphicalText dtext_dialog;
		
		private Sprite sprite_dialog_text;
		private Sprite sprite_tmp;

		/// <summary>
		/// group_1 always shows current_item, and its stop event ends a switch. group_2 holds a
		/// snapshot of the item being left and is parked off-screen when not in use.
		/// </summary>
		private Scene group_1;
		private Scene group_2;
		
		public const int image_width = 180;
		public const int image_height = 112;
		public const int button_width = 64;
		public const int button_height = 12;
		public const int info_box_width = 48;
		public const int info_box_height = 12;
		public const int title_box_width = 168;
		public const int title_box_height = 24;
		public const int icon_box_width = 36;
		public const int icon_box_height = 36;
		public const int info_text_left_margin = 3;
		public const int info_box_left_margin = 12;
		public const int info_box_v_spacing = 2;
		public const int info_box_h_spacing = 3;
		public const int title_text_height = 13;
		public const int title_text_left_margin = 5;
		public const int title_box_left_margin = 6;
		public const int title_box_v_spacing = 3;
		public const int connector_halfwidth = 2;

		/// <summary>
		/// The value column starts right of the label column: 12 + 48 + 3 = 63.
		/// </summary>
		private const int value_box_left_margin = info_box_left_margin + info_box_width + info_box_h_spacing;
		/// <summary>
		/// Top of the first stat row: 12 + 3 + 24 + 3 = 42. This is below the cost boxes, the title
		/// box and their spacing.
		/// </summary>
		private const int stat_boxes_top = info_box_height + title_box_v_spacing + title_box_height + title_box_v_spacing;
		/// <summary>
		/// Right-aligns the icon box with the same margin used on the left: 180 - 36 - 12 = 132.
		/// </summary>
		private const int icon_box_left = image_width - icon_box_width - info_box_left_margin;

		/// <summary>
		/// Values for `state`. keyPressed has no branch for STATE_SWITCH or STATE_EXIT, so keys are
		/// ignored while a page slides or after exit begins.
		/// </summary>
		public const int STATE_INPUT = 1;
		public const int STATE_SWITCH = 2;
		public const int STATE_UPGRADE_DIALOG = 3;
		public const int STATE_EXIT = 4;
		public const int STATE_NOTENOUGHCASH_DIALOG = 5;
		public const int STATE_FULLY_UPGRADED_DIALOG = 6;
		
		private int state = STATE_INPUT;

		const byte EVENT_NOT_ENOUGH_CASH = 1;
		const byte EVENT_FULLY_UPGRADED = 2;

		private const int ACTION_LEFT = 2;
		private const int ACTION_RIGHT = 5;
		private const int ACTION_FIRE = 9;
		private const int ACTION_OPEN_MENU = 11;
		private const int ACTION_D = 4;
		private const int POINTER_CLICK = 4;

		/// <summary>
		/// Connector path coordinates in page pixels. The columns are fixed here, and the rows are
		/// computed in the constructor from the box layout.
		/// </summary>
		private int connector_col_0 = 2;
		private int connector_col_1 = 121;
		private int connector_col_2 = 150;
		private int connector_row_0;
		private int connector_row_1;
		private int connector_row_2;
		private int connector_row_3;
		private int connector_row_4;
		private int connector_row_5;
		
		/// <summary>
		/// Sprite IDs for the invisible click areas beside the arrows, checked in pointerEvent.
		/// </summary>
		const byte ID_HOTSPOT_LEFT = 128;
		const byte ID_HOTSPOT_RIGHT = 129;
		
		/// <summary>
		/// current_index is always the position of current_item in JBJGame.Game.Upgradeables;
		/// SwitchPrevious and SwitchNext update both together.
		/// </summary>
		private IUpgradeable current_item;
		private int current_index;
		
		#region init
		/// <summary>
		/// Cuts the coin and large upgrade icon actors from their sprite sheets once for the type.
		/// </summary>
		static Upgrades() {
			actor_coin = new Actor(Movie.CreateImage("18px/pickups.png", false), 150, 40, 8, 8, 4, Directions.Horizontal, 2);
			actor_large_weapon_icons = new Actor(Movie.CreateImage("18px/upgrades.png", false), 0, 0, 32, 32, 16, Directions.Horizontal, 4);
		}
		
		/// <summary>
		/// Order matters here. current_item must be set before InitButtons, because InitButtons
		/// renders the upgrade button using the item's cost. InitArrows must run after group_1 is
		/// filled, because the hotspots size themselves from group_1's bounds.
		/// </summary>
		public Upgrades() {
			ID = title_text_height;
			
			// Centres the dialog horizontally and lifts it one grid cell above the vertical
			// centre.
			loc[0] = MenuMovie.GameWidth / 2;
			loc[1] = MenuMovie.GameHeight / 2 - ArcadeGame.GRID_SIZE;
			
			// Turns left-thumbstick movement into key events so it can page items. InitStateExit
			// turns this off again with the same two calls.
			MEAT.Platform.GenerateKeyEventsFromThumbstick(Directions.Left, Directions.Horizontal, true);
			MEAT.Platform.GenerateKeyEventsFromThumbstick(Directions.Left, Directions.Vertical, true);
			
			current_index = 0;
			current_item = JBJGame.Game.Upgradeables[current_index];
			
			// Row 0 sits at the vertical centre of the top cost boxes (12 / 2 = 6). Rows 1-5 sit
			// at the centres of the stat rows with a pitch of 12 + 2 = 14, giving 48, 62, 76, 90
			// and 104.
			connector_row_0 = 6;
			connector_row_1 = stat_boxes_top + info_box_height / 2;
			connector_row_2 = connector_row_1 + info_box_height + info_box_v_spacing;
			connector_row_3 = connector_row_2 + info_box_height + info_box_v_spacing;
			connector_row_4 = connector_row_3 + info_box_height + info_box_v_spacing;
			connector_row_5 = connector_row_4 + info_box_height + info_box_v_spacing;
			
			InitButtons();
			
			font_title = JBJGame.FontHUD;
			
			format_title = new ParagraphFormat(font_title.DefaultSpacing, 0, 0, image_width);
			format_dialog_text = new ParagraphFormat(font_text.DefaultSpacing, 0, 2, MenuMovie.GameWidth);
			
			// Two pages of three layers each; the loops below give indices 0-2 to group_1 and 3-5
			// to group_2.
			int size = 6;
			image_offscreen = new Image[size];
			graphics_offscreen = new Graphics[size];
			sprite_offscreen = new TeleportShaderSprite[size];

			dtext_title = new DrawableGraphicalText(
				font_title,
				format_title,
				"xxx");

			sprite_title_text = new Sprite(new Actor(dtext_title));

			// Every layer is the same 180x112 canvas, scaled up by SRC_GRAPHICS_SCALE when shown.
			for(int i = 0; i < size; i++) {
				image_offscreen[i] = Movie.CreateImage(image_width, image_height);
				graphics_offscreen[i] = image_offscreen[i].Graphics;
				sprite_offscreen[i] = new TeleportShaderSprite(new Actor(image_offscreen[i]));
				sprite_offscreen[i].Actor.Scale = JBJGame.SRC_GRAPHICS_SCALE;
			}
			
			group_1 = new Scene();
			
			for(int i = 0; i < 3; i++) {
				sprite_offscreen[i].loc[0] = 0;
				sprite_offscreen[i].loc[1] = 0;
				group_1.addSprite(sprite_offscreen[i]);
			}
			
			group_1.loc[0] = 0;
			group_1.loc[1] = 0;
			addSprite(group_1);
			
			MoveTo motion;
			
			// Each group gets a MoveTo that starts stopped. SwitchPrevious and SwitchNext cast
			// HMotion back to MoveTo to start the slide, so HMotion must stay a MoveTo.
			motion = new MoveTo();
			motion.Action = Actions.Stop;
			group_1.HMotion = motion;
			// Only group_1 reports to this observer, so only its arrival triggers motionEvent and
			// ends a switch.
			group_1.observer = this;
			
			group_2 = new Scene();
			
			for(int i = 3; i < 6; i++) {
				sprite_offscreen[i].loc[0] = 0;
				sprite_offscreen[i].loc[1] = 0;
				group_2.addSprite(sprite_offscreen[i]);
			}
			
			// Parks group_2 fully off the left edge until a switch needs it.
			group_2.Right = -MenuMovie.GameWidth / 2;
			group_2.loc[1] = 0;
			addSprite(group_2);
			
			motion = new MoveTo();
			motion.Action = Actions.Stop;
			group_2.HMotion = motion;
			
			// Both pages start showing the same first item, so group_2 already holds valid
			// content.
			RenderLayers(0, current_item);
			RenderLayers(3, current_item);
			
			// Creates the arrows, the dialog text sprite and the hotspots; RenderDialogtext
			// depends on sprite_dialog_text existing.
			InitArrows();
		}
		
		/// <summary>
		/// Places the base class's two buttons under the page, mirrored around the dialog's centre,
		/// then draws their labels.
		/// </summary>
		protected override void InitButtons() {
			base.InitButtons();

			// Right edge sits 12 source pixels inside the page's right edge: (90 - 12) * scale
			// from the centre. The top sits one grid cell below the page.
			sprite_upgrade_button.Right = (image_width * JBJGame.SRC_GRAPHICS_SCALE / 2) - (12 * JBJGame.SRC_GRAPHICS_SCALE);
			sprite_upgrade_button.Top = (image_height * JBJGame.SRC_GRAPHICS_SCALE / 2) + MenuMovie.GridSize;
			
			sprite_cancel_button.Left = (-image_width * JBJGame.SRC_GRAPHICS_SCALE / 2) + (12 * JBJGame.SRC_GRAPHICS_SCALE);
			sprite_cancel_button.Top = sprite_upgrade_button.Top;
			
			RenderUpgradeButtons();
		}
		
		public override void kill() {
			base.kill();
		}
		#endregion
		
		#region Input
		/// <summary>
		/// Translates the key into a game action and dispatches on the current state. A given
		/// action does different things depending on whether a dialog is open.
		/// </summary>
		public override void keyPressed(int k) {
			int action = Movie.movie.getGameAction(k);
			
			switch(state) {
				case STATE_INPUT:
					switch(action) {
						case ACTION_LEFT:
							SwitchPrevious();
							break;
						case ACTION_RIGHT:
							SwitchNext();
							break;
						// The checks run in priority order: fully upgraded first, then cash, so a
						// maxed item never opens the confirm dialog even with enough cash.
						case ACTION_FIRE:
							if(current_item.IsFullyUpgraded) {
								InitStateFullyUpgradedDialog();
							} else if(EnoughCashForUpgrade) {
								InitStateUpgradeDialog();
							} else {
								InitStateNotEnoughCashDialog();
							}
							break;
						case ACTION_OPEN_MENU:
							InitStateExit();
							break;
					}
					break;
				
				// In the confirm dialog, fire buys the upgrade and the menu action backs out
				// without spending.
				case STATE_UPGRADE_DIALOG:
					switch(action) {
						case ACTION_FIRE:
							ActivateUpgrade();
							break;
						case ACTION_OPEN_MENU:
							CancelUpgradeDialog();
							break;
					}
					break;
				
				// The failure dialogs only react to fire, which closes them.
				case STATE_NOTENOUGHCASH_DIALOG:
					if(action == ACTION_FIRE) {
						CancelUpgradeDialog();
					}
					break;
				
				case STATE_FULLY_UPGRADED_DIALOG:
					if(action == ACTION_FIRE) {
						CancelUpgradeDialog();
					}
					break;
			}
		}
		
		/// <summary>
		/// Shared close path for all three dialogs. It hides the text, redraws the normal button
		/// labels that the dialog replaced, and returns to input.
		/// </summary>
		private void CancelUpgradeDialog() {
			JBJGame.PlayGenericUIClick();
			JBJGame.PopOut(sprite_dialog_text, false);
			RenderUpgradeButtons();
			state = STATE_INPUT;
		}
		
		/// <summary>
		/// Confirmed purchase. The cost is read before Upgrade(), so the amount charged is the one
		/// shown in the confirm dialog even if upgrading changes UpgradeCost. The player state is
		/// saved immediately after.
		/// </summary>
		private void ActivateUpgrade() {
			MEAT.Platform.MediaInterface.Play(JBJGame.SFX_UI_UPGRADE, 1, JBJGame.SFX_VOLUME_GENERIC);
			JBJGame.PopOut(sprite_dialog_text, false);
			JBJGame.Game.Cash -= current_item.UpgradeCost;
			current_item.Upgrade();
			JBJGame.Game.SavePlayerState();
			// Cash and level changed, so the button tint and the visible page (layers 0-2) are
			// redrawn; group_2 is left as is because it is off-screen.
			RenderUpgradeButtons();
			RenderLayers(0, current_item);
			state = STATE_INPUT;
		}
		#endregion
		
		#region State Handling
		/// <summary>
		/// Setting STATE_EXIT first makes keyPressed ignore further keys while the dialog pops out.
		/// </summary>
		private void InitStateExit() {
			state = STATE_EXIT;
			
			group_2.kill();
			JBJGame.PopOut(this);
			MEAT.Platform.MediaInterface.Play(JBJGame.SFX_UI_LONGSWOOSH_OUT, 1, JBJGame.SFX_VOLUME_GENERIC);
			
			// Undoes the thumbstick-to-key mapping enabled in the constructor.
			MEAT.Platform.GenerateKeyEventsFromThumbstick(Directions.Left, Directions.Horizontal, false);
			MEAT.Platform.GenerateKeyEventsFromThumbstick(Directions.Left, Directions.Vertical, false);
		}

		/// <summary>
		/// Shakes the dialog horizontally by up to 2 scaled pixels either side of centre for 15
		/// ticks. The timed event with the same delay then shows the message once the shake has
		/// run.
		/// </summary>
		private void InitStateFullyUpgradedDialog() {
			state = STATE_FULLY_UPGRADED_DIALOG;
			MEAT.Platform.MediaInterface.Play(JBJGame.SFX_UI_FAIL, 1, JBJGame.SFX_VOLUME_GENERIC);
			BrownianMotion motion = new BrownianMotion();
			motion.MinRange = MenuMovie.GameWidth / 2 - JBJGame.SRC_GRAPHICS_SCALE * 2;
			motion.MaxRange = MenuMovie.GameWidth / 2 + JBJGame.SRC_GRAPHICS_SCALE * 2;
			motion.Type = BrownianMotionType.Wobble;
			motion.Velocity = 1;
			motion.TimeLimit = 15;
			HMotion = motion;

			// The state stays STATE_FULLY_UPGRADED_DIALOG during the shake, so fire can already
			// close the dialog before the message appears.
			setTimedEvent(15, EVENT_FULLY_UPGRADED);
		}
		
		/// <summary>
		/// Same shake-then-message sequence as the fully upgraded case, with its own event id and
		/// text.
		/// </summary>
		private void InitStateNotEnoughCashDialog() {
			state = STATE_NOTENOUGHCASH_DIALOG;
			MEAT.Platform.MediaInterface.Play(JBJGame.SFX_UI_FAIL, 1, JBJGame.SFX_VOLUME_GENERIC);
			BrownianMotion motion = new BrownianMotion();
			motion.MinRange = MenuMovie.GameWidth / 2 - JBJGame.SRC_GRAPHICS_SCALE * 2;
			motion.MaxRange = MenuMovie.GameWidth / 2 + JBJGame.SRC_GRAPHICS_SCALE * 2;
			motion.Type = BrownianMotionType.Wobble;
			motion.Velocity = 1;
			motion.TimeLimit = 15;
			HMotion = motion;

			setTimedEvent(15, EVENT_NOT_ENOUGH_CASH);
		}
		
		/// <summary>
		/// Shows the delayed failure message. Each case first checks that the state still matches,
		/// so a dialog closed during the shake does not pop its text back in. Other ids go to the
		/// base class.
		/// </summary>
		public override void timerEvent(byte id) {
			switch(id) {
				case EVENT_NOT_ENOUGH_CASH:
					if(state != STATE_NOTENOUGHCASH_DIALOG) {
						break;
					}
					JBJGame.PopIn(sprite_dialog_text);
					RenderNotEnoughCashDialogButtons();
					RenderDialogtext("not enough cash to upgrade");
					break;
				case EVENT_FULLY_UPGRADED:
					if(state != STATE_FULLY_UPGRADED_DIALOG) {
						break;
					}
					JBJGame.PopIn(sprite_dialog_text);
					RenderFullyUpgradedDialogButtons();
					RenderDialogtext("item is fully upgraded");
					break;
				default:
					base.timerEvent(id);
					break;
			}
		}
		
		/// <summary>
		/// The confirm dialog opens immediately without a shake, and the question includes the cost
		/// of the next level.
		/// </summary>
		private void InitStateUpgradeDialog() {
			state = STATE_UPGRADE_DIALOG;
			JBJGame.PlayGenericUIClick();
			JBJGame.PopIn(sprite_dialog_text);
			RenderDialogButtons("yes", "no");
			RenderDialogtext("upgrade for $" + current_item.UpgradeCost + " - are you sure?");
		}
		
		/// <summary>
		/// Reached from motionEvent when a slide finishes. It brings back the buttons and arrows
		/// that the switch popped out, and restarts the arrow flashing.
		/// </summary>
		private void InitStateInput() {
			state = STATE_INPUT;
			MEAT.Platform.MediaInterface.Play(JBJGame.SFX_UI_TSHK, 1, JBJGame.SFX_VOLUME_GENERIC);
			JBJGame.PopIn(sprite_cancel_button);
			JBJGame.PopIn(sprite_upgrade_button);
			JBJGame.PopIn(sprite_left_arrow);
			JBJGame.PopIn(sprite_right_arrow);
			sprite_left_arrow.flash(20);
			sprite_right_arrow.flash(20);
		}
		
		private void EndStateSwitch() {
			state = STATE_INPUT;
		}
		
		/// <summary>
		/// Slides to the previous unlocked item. group_2 takes group_1's place showing the old
		/// item, and group_1 jumps off the left edge with the new item and tweens back to centre,
		/// while group_2 slides out to the right.
		/// </summary>
		private void SwitchPrevious() {
			state = STATE_SWITCH;
			MEAT.Platform.MediaInterface.Play(JBJGame.SFX_UI_WOBBLEBOARD, 1, JBJGame.SFX_VOLUME_GENERIC);
			
			// group_2 must take group_1's exact position before group_1 jumps away, so the swap is
			// not visible.
			group_2.loc[0] = group_1.loc[0];
			group_2.loc[1] = group_1.loc[1];
			RenderLayers(3, current_item);
			group_1.Right = -MenuMovie.GameWidth / 2;
			
			// Steps backwards with wraparound and skips locked items. For example, with 5 items
			// and index 0, the index becomes 4; if item 4 is locked, it goes on to 3.
			do {
				current_index--;
				if(current_index < 0) {
					current_index = JBJGame.Game.Upgradeables.Count - 1;
				}
			} while(JBJGame.Game.Upgradeables[current_index].Locked);
			current_item = JBJGame.Game.Upgradeables[current_index];

			// Both tweens take 30 ticks with the same easing, so the two pages move together.
			// group_1 returns to the origin; group_2 ends just past the right screen edge, offset
			// by half a scaled page width.
			RenderLayers(0, current_item);
			
			((MoveTo)group_1.HMotion).Move(0, 0, 30, Tween.SmoothEaseInOut);
			((MoveTo)group_2.HMotion).Move(MenuMovie.GameWidth / 2 + image_width * JBJGame.SRC_GRAPHICS_SCALE / 2, 0, 30, Tween.SmoothEaseInOut);
			
			// The arrows are hidden here and then popped out as well; InitStateInput pops them
			// back in when the slide stops.
			sprite_left_arrow.hide();
			sprite_right_arrow.hide();
			
			JBJGame.PopOut(sprite_cancel_button, false);
			JBJGame.PopOut(sprite_upgrade_button, false);
			JBJGame.PopOut(sprite_left_arrow, false);
			JBJGame.PopOut(sprite_right_arrow, false);
		}
		
		/// <summary>
		/// Mirror of SwitchPrevious. group_1 enters from the right edge, the index steps forward
		/// with wraparound to 0, and group_2 leaves to the left.
		/// </summary>
		private void SwitchNext() {
			state = STATE_SWITCH;
			MEAT.Platform.MediaInterface.Play(JBJGame.SFX_UI_WOBBLEBOARD, 1, JBJGame.SFX_VOLUME_GENERIC);
			
			group_2.loc[0] = group_1.loc[0];
			group_2.loc[1] = group_1.loc[1];
			RenderLayers(3, current_item);
			group_1.Left = MenuMovie.GameWidth / 2;
			
			do {
				current_index++;
				if(current_index == JBJGame.Game.Upgradeables.Count) {
					current_index = 0;
				}
			} while(JBJGame.Game.Upgradeables[current_index].Locked);
			current_item = JBJGame.Game.Upgradeables[current_index];

			RenderLayers(0, current_item);
			
			((MoveTo)group_1.HMotion).Move(0, 0, 30, Tween.SmoothEaseInOut);
			((MoveTo)group_2.HMotion).Move(-MenuMovie.GameWidth / 2 - image_width * JBJGame.SRC_GRAPHICS_SCALE / 2, 0, 30, Tween.SmoothEaseInOut);
			
			JBJGame.PopOut(sprite_cancel_button, false);
			JBJGame.PopOut(sprite_upgrade_button, false);
			JBJGame.PopOut(sprite_left_arrow, false);
			JBJGame.PopOut(sprite_right_arrow, false);
		}

		#endregion
		/// <summary>
		/// Builds the two flashing arrows six source pixels inside the page edges. It also creates
		/// the hidden dialog text sprite just below the page, and the two arrow hotspots.
		/// </summary>
		private void InitArrows() {
			sprite_left_arrow = new Sprite(MenuMovie.ArrowLeft);
			sprite_left_arrow.Actor.Scale = JBJGame.SRC_GRAPHICS_SCALE;
			sprite_left_arrow.Right = -image_width * JBJGame.SRC_GRAPHICS_SCALE / 2 + 6 * JBJGame.SRC_GRAPHICS_SCALE;
			sprite_left_arrow.loc[1] = 0;
			addSprite(sprite_left_arrow);
			sprite_left_arrow.flash(20);
			
			sprite_right_arrow = new Sprite(MenuMovie.ArrowRight);
			sprite_right_arrow.Actor.Scale = JBJGame.SRC_GRAPHICS_SCALE;
			sprite_right_arrow.Left = image_width * JBJGame.SRC_GRAPHICS_SCALE / 2 - 6 * JBJGame.SRC_GRAPHICS_SCALE;
			sprite_right_arrow.loc[1] = 0;
			addSprite(sprite_right_arrow);
			sprite_right_arrow.flash(20);
			
			dtext_dialog = new DrawableGraphicalText(
				font_text,
				format_dialog_text,
				"xxx");
			
			// The text canvas is page-wide and exactly one line tall (ascent + descent), so each
			// dialog message fits on a single line.
			image_dialog_text = Movie.CreateImage(image_width, font_text.Ascent + font_text.Descent);
			graphics_dialog_text = image_dialog_text.Graphics;
			
			sprite_dialog_text = new Sprite(new Actor(image_dialog_text));
			sprite_dialog_text.Actor.Scale = JBJGame.SRC_GRAPHICS_SCALE;
			sprite_dialog_text.loc[0] = 0;
			sprite_dialog_text.Top = image_height * JBJGame.SRC_GRAPHICS_SCALE / 2;
			addSprite(sprite_dialog_text);
			sprite_dialog_text.hide();
			
			// Each hotspot spans from its screen edge to two grid cells past its arrow, with the
			// same height as group_1. This gives a click target much larger than the arrow.
			Sprite hotspot;
			
			// left arrow hotspot
			hotspot = new Sprite(
				new Actor(
					new DrawableRect(
						-MenuMovie.GameWidth / 2,
						group_1.Top,
						sprite_left_arrow.Right + (MenuMovie.GridSize * 2) + MenuMovie.GameWidth / 2,
						group_1.Bottom - group_1.Top)));
			
			// pointerEvent tells the two hotspots apart by this ID, and observer routes their
			// events here.
			hotspot.ID = ID_HOTSPOT_LEFT;
			hotspot.observer = this;
			addSprite(hotspot);
			hotspot.hide();
			
			// right arrow hotspot
			hotspot = new Sprite(
				new Actor(
					new DrawableRect(
						sprite_right_arrow.Left - (MenuMovie.GridSize * 2),
						group_1.Top,
						MenuMovie.GameWidth / 2 - (sprite_right_arrow.Left - (MenuMovie.GridSize * 2)),
						group_1.Bottom - group_1.Top)));
			
			hotspot.ID = ID_HOTSPOT_RIGHT;
			hotspot.observer = this;
			addSprite(hotspot);
			hotspot.hide();
		}
		
		/// <summary>
		/// Clears the line canvas to transparent and draws the message. The draw point is half the
		/// canvas width and half its height plus 3 pixels, the same baseline nudge used elsewhere.
		/// </summary>
		private void RenderDialogtext(string text) {
			graphics_dialog_text.Color = MEATColor.Transparent;
			graphics_dialog_text.Clear();
			graphics_dialog_text.BeginRendering();
			graphics_dialog_text.Tint = MEATColor.White;
			dtext_dialog.Text = text;
			dtext_dialog.draw(
				graphics_dialog_text,
				image_dialog_text.Width / 2,
				image_dialog_text.Height / 2 + 3);
			graphics_dialog_text.EndRendering();
		}

		
		/// <summary>
		/// Redraws the button labels for normal input. The upgrade label is dimmed with color_mid
		/// whenever fire would lead to a failure dialog rather than the confirm dialog; the cancel
		/// label is always white.
		/// </summary>
		private void RenderUpgradeButtons() {
			graphics_upgrade_button.BeginRendering();
			RenderInfoBox(graphics_upgrade_button, 0, 0);
			dtext_info.Text = "} upgrade";

			if(!current_item.IsFullyUpgraded &&
			   EnoughCashForUpgrade) {
				sprite_info_text.Tint = MEATColor.White;
			} else {
				sprite_info_text.Tint = JBJGame.color_mid;
			}

			sprite_info_text.Left = 0;
			sprite_info_text.loc[1] = 6;
			// Vertical text position is the box centre (6) plus 3, the same offset used for every
			// info text in this class.
			sprite_info_text.loc[1] += 3;
			sprite_info_text.draw(0, 0, graphics_upgrade_button);
			
			graphics_upgrade_button.EndRendering();
			
			graphics_cancel_button.BeginRendering();
			RenderInfoBox(graphics_cancel_button, 0, 0);
			dtext_info.Text = "{ continue";
			sprite_info_text.Tint = MEATColor.White;

			sprite_info_text.Left = 0;
			sprite_info_text.loc[1] = 6;
			sprite_info_text.loc[1] += 3;
			sprite_info_text.draw(0, 0, graphics_cancel_button);
			graphics_cancel_button.EndRendering();
		}
		
		/// <summary>
		/// Changes the upgrade button to a single acknowledge label and clears the cancel button to
		/// transparent, because fire is the only input this dialog accepts.
		/// </summary>
		private void RenderNotEnoughCashDialogButtons() {
			graphics_upgrade_button.BeginRendering();
			RenderInfoBox(graphics_upgrade_button, 0, 0);
			dtext_info.Text = "} bummer";
			sprite_info_text.Left = 0;
			sprite_info_text.loc[1] = 6;
			sprite_info_text.loc[1] += 3;
			sprite_info_text.draw(0, 0, graphics_upgrade_button);
			graphics_upgrade_button.EndRendering();
			graphics_cancel_button.Color = MEATColor.Transparent;
			graphics_cancel_button.Clear();
		}
		
		/// <summary>
		/// Same layout as the not-enough-cash buttons, with a different acknowledge label.
		/// </summary>
		private void RenderFullyUpgradedDialogButtons() {
			graphics_upgrade_button.BeginRendering();
			RenderInfoBox(graphics_upgrade_button, 0, 0);
			dtext_info.Text = "}±ok";
			sprite_info_text.Left = 0;
			sprite_info_text.loc[1] = 6;
			sprite_info_text.loc[1] += 3;
			sprite_info_text.draw(0, 0, graphics_upgrade_button);
			graphics_upgrade_button.EndRendering();
			graphics_cancel_button.Color = MEATColor.Transparent;
			graphics_cancel_button.Clear();
		}
		
		#region Renderers
		/// <summary>
		/// Each frame, when the text layer of the visible page has no interference, there is a
		/// chance (randRange(20) returns 0) of setting a new target between 10 and 109 upward. This
		/// produces occasional flicker on the text.
		/// </summary>
		public override bool update() {
			if(this.sprite_offscreen[2].TargetInterference == 0 &&
			   this.sprite_offscreen[2].Interference == 0 &&
			   Movie.randRange(20) == 0) {				   
				int interference_new = Movie.randRange(100) + 10;
				sprite_offscreen[2].TargetInterference = interference_new;
			}
			
			// While ACTION_D is held, the coin actor is forced to update and the visible page's
			// text layer is redrawn.
			if(Movie.movie.on(ACTION_D)) {
				actor_coin.forceUpdate();
				RenderText(graphics_offscreen[2], current_item);
			}
			
			return base.update();
		}
		
		/// <summary>
		/// Clears and redraws one page. index is 0 for group_1 or 3 for group_2, and the page's
		/// three layers are redrawn in order: connectors, boxes, text.
		/// </summary>
		private void RenderLayers(int index, IUpgradeable item) {
			for(int i = index; i < index + 3; i++) {
				Graphics graphics = graphics_offscreen[i];
				graphics.Color = MEATColor.Transparent;
				graphics.Clear();
			}
			RenderConnectors(graphics_offscreen[index]);
			RenderBoxes(graphics_offscreen[index + 1]);
			RenderText(graphics_offscreen[index + 2], item);
		}
		
		/// <summary>
		/// Clears one layer and draws connectors, boxes and text for a new Shotgun instance into
		/// that single image.
		/// </summary>
		private void RenderPage(int i) {
			Graphics graphics = graphics_offscreen[i];
			IUpgradeable item = new Shotgun();
			
			graphics.Color = MEATColor.Transparent;
			graphics.Clear();
			RenderConnectors(graphics);
			RenderBoxes(graphics);
			RenderText(graphics, item);
		}
		
		/// <summary>
		/// Draws everything that depends on the item: name, upgrade cost with coin, level and
		/// stats, and the icon. The vertical positions match the boxes drawn by RenderBoxes.
		/// </summary>
		private void RenderText(Graphics graphics, IUpgradeable item) {
			graphics.BeginRendering();
			dtext_title.Text = item.Name;
			sprite_title_text.Left = title_box_left_margin + title_text_left_margin;
			// Title text is centred in the title box: 12 + 3 + 24 / 2 = 27, plus half the text
			// height (6) gives 33.
			sprite_title_text.loc[1] = info_box_height + title_box_v_spacing + title_box_height / 2;
			sprite_title_text.loc[1] += title_text_height / 2;
			sprite_title_text.draw(0, 0, graphics);

			// "upgrade" text
			dtext_info.Text = "upgrade";
			sprite_info_text.Left = info_box_left_margin + info_text_left_margin;
			sprite_info_text.loc[1] = info_box_height / 2;
			sprite_info_text.loc[1] += 3;
			sprite_info_text.draw(0, 0, graphics);
			
			// Cost is dimmed when the player cannot afford it. A maxed item shows "n/a" dimmed
			// instead of a cost.
			if(!item.IsFullyUpgraded) {
				dtext_info.Text = item.UpgradeCost.ToString();
				if(EnoughCashForUpgrade) {
					sprite_info_text.Tint = MEATColor.White;
				} else {
					sprite_info_text.Tint = JBJGame.color_mid;
				}
			} else {
				dtext_info.Text = "n/a";
				sprite_info_text.Tint = JBJGame.color_mid;
			}
			
			// upgrade cost text
			sprite_info_text.Left = value_box_left_margin + info_text_left_margin + actor_coin.Bounds.Width;
			// The cost text is shifted right by one coin width to leave room for the coin drawn
			// next, centred in that gap.
			sprite_info_text.draw(0, 0, graphics);

			// upgrade coin
			actor_coin.draw(
				graphics,
				value_box_left_margin + info_text_left_margin + actor_coin.Bounds.Width / 2f,
				info_box_height / 2);

			// Resets the tint so the stat rows below are not dimmed by the cost colouring.
			sprite_info_text.Tint = MEATColor.White;

			// Starts at the centre of the first stat row (42 + 6 = 48), the same y as
			// connector_row_1.
			int info_box_top = stat_boxes_top + info_box_height / 2;

			// draw stat text
			for(int j = 0; j < item.StatCount + 1; j++) {
				// Row 0 is the level row; row j (j ≥ 1) shows stat j - 1.
				if(j == 0) {
					dtext_info.Text = "level";
				} else {
					// Hidden stats are skipped before info_box_top advances, so visible stats pack
					// upward with no gaps. This matches RenderBoxes, which draws VisibleStatCount
					// + 1 rows.
					if(!item.StatVisibility(j - 1)) {
						continue;
					}
					dtext_info.Text = item.StatName(j - 1);
				}
				sprite_info_text.Left = info_box_left_margin + info_text_left_margin;
				sprite_info_text.loc[1] = info_box_top;
				sprite_info_text.loc[1] += 3;
				sprite_info_text.draw(0, 0, graphics);

				// Levels are shown 1-based. Before max, the row shows current and next separated
				// by "•"; for example, Level 2 shows "3•4". At max, only the current value is
				// shown.
				if(j == 0) {
					if(!item.IsFullyUpgraded) {
						dtext_info.Text = (item.Level + 1).ToString() + "•" + (item.Level + 2).ToString();
					} else {
						dtext_info.Text = (item.Level + 1).ToString();
					}
				} else if(!item.IsFullyUpgraded) {
					dtext_info.Text = item.StatValue(j - 1).ToString() + "•" + item.StatNextValue(j - 1).ToString();
				} else {
					dtext_info.Text = item.StatValue(j - 1).ToString();
				}
				sprite_info_text.Left = value_box_left_margin + info_text_left_margin;
				sprite_info_text.draw(0, 0, graphics);

				// Advances by the 14-pixel row pitch to the next stat row.
				info_box_top += info_box_height + info_box_v_spacing;
			}
			
			// draw current item being upgraded
			item.UpgradeIcon.draw(
				graphics,
				icon_box_left + icon_box_width / 2,
				stat_boxes_top + icon_box_height / 2);
			
			graphics.EndRendering();
		}
		
		/// <summary>
		/// Draws the connector path that links the rows. Each segment is filled 4 pixels thick (2 ×
		/// halfwidth) in palette[0], then its long edges are outlined in palette[2].
		/// </summary>
		private void RenderConnectors(Graphics graphics) {
			graphics.BeginRendering();
			
			graphics.Color = JBJGame.palette[0];
			graphics.FillRect(connector_col_0 - connector_halfwidth, connector_row_0 - connector_halfwidth, connector_col_2 - connector_col_0 + connector_halfwidth * 2, connector_halfwidth * 2);
			graphics.FillRect(connector_col_0 - connector_halfwidth, connector_row_1 - connector_halfwidth, connector_col_1 - connector_col_0 + connector_halfwidth * 2, connector_halfwidth * 2);
			graphics.FillRect(connector_col_0 - connector_halfwidth, connector_row_2 - connector_halfwidth, connector_col_1 - connector_col_0 + connector_halfwidth * 2, connector_halfwidth * 2);
			graphics.FillRect(connector_col_0 - connector_halfwidth, connector_row_3 - connector_halfwidth, connector_col_1 - connector_col_0 + connector_halfwidth * 2, connector_halfwidth * 2);
			graphics.FillRect(connector_col_0 - connector_halfwidth, connector_row_4 - connector_halfwidth, connector_col_1 - connector_col_0 + connector_halfwidth * 2, connector_halfwidth * 2);
			graphics.FillRect(connector_col_0 - connector_halfwidth, connector_row_5 - connector_halfwidth, connector_col_2 - connector_col_0 + connector_halfwidth * 2, connector_halfwidth * 2);
			// Vertical links: column 0 joins rows 0-1, 2-3 and 4-5, column 1 joins rows 1-2 and
			// 3-4, and column 2 joins rows 0 to 5. Together they form a zigzag with a return along
			// the right.
			graphics.FillRect(connector_col_0 - connector_halfwidth, connector_row_0 - connector_halfwidth, connector_halfwidth * 2, connector_row_1 - connector_row_0 + connector_halfwidth * 2);
			graphics.FillRect(connector_col_0 - connector_halfwidth, connector_row_2 - connector_halfwidth, connector_halfwidth * 2, connector_row_3 - connector_row_2 + connector_halfwidth * 2);
			graphics.FillRect(connector_col_0 - connector_halfwidth, connector_row_4 - connector_halfwidth, connector_halfwidth * 2, connector_row_5 - connector_row_4 + connector_halfwidth * 2);
			graphics.FillRect(connector_col_1 - connector_halfwidth, connector_row_1 - connector_halfwidth, connector_halfwidth * 2, connector_row_2 - connector_row_1 + connector_halfwidth * 2);
			graphics.FillRect(connector_col_1 - connector_halfwidth, connector_row_3 - connector_halfwidth, connector_halfwidth * 2, connector_row_4 - connector_row_3 + connector_halfwidth * 2);
			graphics.FillRect(connector_col_2 - connector_halfwidth, connector_row_0 - connector_halfwidth, connector_halfwidth * 2, connector_row_5 - connector_row_0 + connector_halfwidth * 2);

			// Edge lines are offset by halfwidth or halfwidth - 1 so that they fall on the first
			// and last pixel rows of each 4-pixel bar.
			graphics.Color = JBJGame.palette[2];
			// horizontal
			graphics.DrawLine(connector_col_0 - connector_halfwidth, connector_row_0 - connector_halfwidth, connector_col_2 + connector_halfwidth, connector_row_0 - connector_halfwidth);
			graphics.DrawLine(connector_col_0 + connector_halfwidth, connector_row_0 + (connector_halfwidth - 1), connector_col_2 - connector_halfwidth, connector_row_0 + (connector_halfwidth - 1));
			graphics.DrawLine(connector_col_0 + (connector_halfwidth - 1), connector_row_1 - connector_halfwidth, connector_col_1 + connector_halfwidth, connector_row_1 - connector_halfwidth);
			graphics.DrawLine(connector_col_0 - connector_halfwidth, connector_row_1 + (connector_halfwidth - 1), connector_col_1 - connector_halfwidth, connector_row_1 + (connector_halfwidth - 1));
			graphics.DrawLine(connector_col_0 - connector_halfwidth, connector_row_2 - connector_halfwidth, connector_col_1 - connector_halfwidth + 1, connector_row_2 - connector_halfwidth);
			graphics.DrawLine(connector_col_0 + connector_halfwidth, connector_row_2 + (connector_halfwidth - 1), connector_col_1 + connector_halfwidth, connector_row_2 + (connector_halfwidth - 1));
			graphics.DrawLine(connector_col_0 + (connector_halfwidth - 1), connector_row_3 - connector_halfwidth, connector_col_1 + connector_halfwidth, connector_row_3 - connector_halfwidth);
			graphics.DrawLine(connector_col_0 - connector_halfwidth, connector_row_3 + (connector_halfwidth - 1), connector_col_1 - connector_halfwidth, connector_row_3 + (connector_halfwidth - 1));
			graphics.DrawLine(connector_col_0 - connector_halfwidth, connector_row_4 - connector_halfwidth, connector_col_1 - connector_halfwidth + 1, connector_row_4 - connector_halfwidth);
			graphics.DrawLine(connector_col_0 + connector_halfwidth, connector_row_4 + (connector_halfwidth - 1), connector_col_1 + connector_halfwidth, connector_row_4 + (connector_halfwidth - 1));
			graphics.DrawLine(connector_col_0 + (connector_halfwidth - 1), connector_row_5 - connector_halfwidth, connector_col_2 - connector_halfwidth + 1, connector_row_5 - connector_halfwidth);
			graphics.DrawLine(connector_col_0 - connector_halfwidth, connector_row_5 + (connector_halfwidth - 1), connector_col_2 + connector_halfwidth, connector_row_5 + (connector_halfwidth - 1));

			// vertical
			graphics.DrawLine(connector_col_0 - connector_halfwidth + 1, connector_row_0 - connector_halfwidth, connector_col_0 - connector_halfwidth + 1, connector_row_1 + (connector_halfwidth - 1));
			graphics.DrawLine(connector_col_0 + connector_halfwidth, connector_row_0 + (connector_halfwidth - 1), connector_col_0 + connector_halfwidth, connector_row_1 - connector_halfwidth);
			graphics.DrawLine(connector_col_0 - connector_halfwidth + 1, connector_row_2 - connector_halfwidth, connector_col_0 - connector_halfwidth + 1, connector_row_3 + (connector_halfwidth - 1));
			graphics.DrawLine(connector_col_0 + connector_halfwidth, connector_row_2 + (connector_halfwidth - 1), connector_col_0 + connector_halfwidth, connector_row_3 - connector_halfwidth);
			graphics.DrawLine(connector_col_0 - connector_halfwidth + 1, connector_row_4 - connector_halfwidth, connector_col_0 - connector_halfwidth + 1, connector_row_5 + (connector_halfwidth - 1));
			graphics.DrawLine(connector_col_0 + connector_halfwidth, connector_row_4 + (connector_halfwidth - 1), connector_col_0 + connector_halfwidth, connector_row_5 - connector_halfwidth);
			graphics.DrawLine(connector_col_1 + connector_halfwidth, connector_row_1 - connector_halfwidth, connector_col_1 + connector_halfwidth, connector_row_2 + (connector_halfwidth - 1));
			graphics.DrawLine(connector_col_1 - connector_halfwidth + 1, connector_row_1 + (connector_halfwidth - 1), connector_col_1 - connector_halfwidth + 1, connector_row_2 - connector_halfwidth);
			graphics.DrawLine(connector_col_1 + connector_halfwidth, connector_row_3 - connector_halfwidth, connector_col_1 + connector_halfwidth, connector_row_4 + (connector_halfwidth - 1));
			graphics.DrawLine(connector_col_1 - connector_halfwidth + 1, connector_row_3 + (connector_halfwidth - 1), connector_col_1 - connector_halfwidth + 1, connector_row_4 - connector_halfwidth);
			graphics.DrawLine(connector_col_2 + connector_halfwidth, connector_row_0 - connector_halfwidth, connector_col_2 + connector_halfwidth, connector_row_5 + (connector_halfwidth - 1));
			graphics.DrawLine(connector_col_2 - connector_halfwidth + 1, connector_row_0 + (connector_halfwidth - 1), connector_col_2 - connector_halfwidth + 1, connector_row_5 - connector_halfwidth);

			graphics.EndRendering();
		}
		
		/// <summary>
		/// Draws the static box frames: cost label and value boxes, title box, one label/value pair
		/// per visible stat plus the level row, and the icon box. The row count comes from
		/// current_item, not a parameter.
		/// </summary>
		private void RenderBoxes(Graphics graphics) {
			graphics.BeginRendering();
			RenderInfoBox(graphics, info_box_left_margin, 0, info_box_width, info_box_height);
			RenderInfoBox(graphics, value_box_left_margin, 0, info_box_width, info_box_height);
			RenderTitleBox(graphics, title_box_left_margin, info_box_height + title_box_v_spacing);
			
			int top = stat_boxes_top;
			for(int i = 0; i < current_item.VisibleStatCount + 1; i++) {
				RenderInfoBox(graphics, info_box_left_margin, top, info_box_width, info_box_height);
				RenderInfoBox(graphics, value_box_left_margin, top, info_box_width, info_box_height);
				top += info_box_height + info_box_v_spacing;
			}
			
			RenderIconBox(graphics, icon_box_left, stat_boxes_top);
			graphics.EndRendering();
		}
		
		/// <summary>
		/// Title and icon boxes share a style: a palette[0] fill, palette[1] scanlines on every
		/// second pixel row, and a color_light outline.
		/// </summary>
		private void RenderTitleBox(Graphics graphics, int x, int y) {
			graphics.Color = JBJGame.palette[0];
			graphics.FillRect(x, y, title_box_width, title_box_height);
			graphics.Color = JBJGame.palette[1];
			for(var i = 0; i < title_box_height; i += 2) {
				graphics.DrawLine(x, y + i, x + title_box_width, y + i);
			}
			graphics.Color = JBJGame.color_light;
			graphics.DrawRect(x, y, title_box_width, title_box_height);
		}
		
		private void RenderIconBox(Graphics graphics, int x, int y) {
			graphics.Color = JBJGame.palette[0];
			graphics.FillRect(x, y, icon_box_width, icon_box_height);
			graphics.Color = JBJGame.palette[1];
			for(var i = 0; i < icon_box_height; i += 2) {
				graphics.DrawLine(x, y + i, x + icon_box_width, y + i);
			}
			graphics.Color = JBJGame.color_light;
			graphics.DrawRect(x, y, icon_box_width, icon_box_height);
		}
		#endregion
	
		/// <summary>
		/// True when cash covers the cost exactly or more; for example, cash 100 and cost 100
		/// allows the purchase and leaves 0.
		/// </summary>
		private bool EnoughCashForUpgrade {
			get {
				return JBJGame.Game.Cash >= current_item.UpgradeCost;
			}
		}

		#region com.alremex.meat.SpriteObserver
		/// <summary>
		/// Observer callbacks this screen does not need are empty or return true.
		/// </summary>
		public void spriteDied(Sprite sprite) {
		}
		
		public void spriteChangedActor(Sprite sprite, Actor actor) {
		}
		
		public bool update(Sprite sprite) {
			return true;
		}

		public bool doCollisionDetection(Sprite sprite) {
			return true;
		}

		/// <summary>
		/// A Stop from group_1's MoveTo means a slide has finished. The state returns to input, the
		/// button labels are redrawn for the new item, and the buttons and arrows pop back in.
		/// </summary>
		public bool motionEvent(Sprite sprite, Motion motion, Actions action) {
			if(action == Actions.Stop) {
				EndStateSwitch();
				RenderUpgradeButtons();
				InitStateInput();
			}
			return true;			
		}

		public void timerEvent(Sprite sprite, int id) {
		}
		
		/// <summary>
		/// The base class gets first refusal, so its own buttons take priority. Otherwise a click
		/// on either hotspot is fed into keyPressed as the matching arrow action, so the same state
		/// checks apply as for keys.
		/// </summary>
		public bool pointerEvent(
			Sprite sprite,
			PointerEvent pe,
			int event_type,
			int x,
			int y) {
			
			if(base.pointerEvent(sprite, pe, event_type, x, y)) {
				return true;
			}
			
			switch(sprite.ID) {
				case ID_HOTSPOT_LEFT:
					if(pe.EventType == POINTER_CLICK) {
						keyPressed(ACTION_LEFT);
						return true;
					}
					break;
				case ID_HOTSPOT_RIGHT:
					if(pe.EventType == POINTER_CLICK) {
						keyPressed(ACTION_RIGHT);
						return true;
					}
					break;
			}
			
			return false;
		}
		#endregion
	}
}
