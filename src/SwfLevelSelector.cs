/*
 * Runs a Flash-style menu built from pumpkin MovieClips loaded out of swf assets. It has four
 * parts: a parallax map with chapter and meta buttons, a paged grid of level tiles, a meta screen
 * where coins repair buildings, and a promo popup. Start builds and wires every clip once, and
 * UpdateVisibility adds them to or removes them from the Stage given by SetStage. A host is
 * expected to call Update and LateUpdate each frame, which drive map scrolling, page slides, the
 * FX that fly to the progress bar, back-button state and the Escape key. Progress is read from and
 * written to PlayerPrefs. The flags IsLevelsOpened, IsMetaOpened, IsRepairPopupOpened and
 * IsPromoPopupOpened decide which handlers act and which layer closes first.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

/*
* Manages the level selector UI
* 
*/

public class SwfLevelSelector {
	// UI elements
	private MovieClip ClipCoinsCounter;
	/// <summary>
	/// Root of the meta screen; building buttons, building art and the repair popup are all looked
	/// up as its children.
	/// </summary>
	private MovieClip ClipMeta;
	private MovieClip ClipMetaProgressBar;
	/// <summary>
	/// The "progressbar" child; its "BarEndHook" child is the far end used to measure the bar
	/// length.
	/// </summary>
	private MovieClip _ClipMetaProgress;
	/// <summary>
	/// People fill, scaled along Y by InitProgressBar and UpdateMetaProgress to show the ratio of
	/// PeopleSaved to MetaBalance.TOTAL_PEOPLE.
	/// </summary>
	private MovieClip _ClipMetaProgressBarPeople;
	private MovieClip _ClipMetaProgressBarPeopleIcon;
	private MovieClip _ClipMetaProgressBarPeopleFx;
	/// <summary>
	/// Happiness fill, scaled the same way from HappyPoint against MetaBalance.TOTAL_HAPPY_POINT.
	/// </summary>
	private MovieClip _ClipMetaProgressBarHappy;
	private MovieClip _ClipMetaProgressBarHappyIcon;
	private MovieClip _ClipMetaProgressBarHappyFx;
	private MovieClip FX_Pop_Sparkle;
	/// <summary>
	/// Repair popup inside ClipMeta; it is shown and hidden through visible instead of being added
	/// to or removed from the stage.
	/// </summary>
	private MovieClip ClipMetaRepair;
	private MovieClip ClipMetaRepairBtn;
	/// <summary>
	/// Standalone FX clip added to the stage when a repair succeeds. Frame 2 plays an intro, frame
	/// 3 holds while Update flies it to the happiness icon, frame 4 plays the absorb, and frame 1
	/// is the idle state.
	/// </summary>
	private MovieClip ClipMetaRepairFX;
	/// <summary>
	/// Second instance of the same FX asset, flown to the people icon when PeopleSaved grew since
	/// the meta screen was last opened.
	/// </summary>
	private MovieClip ClipMetaOrphanFX;
	/// <summary>
	/// Building art clips returned by RegisterBuilding; each is null when ClipMeta has no child of
	/// that id.
	/// </summary>
	private MovieClip ClipDorm1;
	private MovieClip ClipDorm2;
	private MovieClip ClipDorm3;
	private MovieClip ClipDorm4;
	private MovieClip ClipAuditorium;
	private MovieClip ClipYard;
	private MovieClip ClipSchool;
	private MovieClip ClipChurch;
	private MovieClip ClipNursery;
	private MovieClip ClipKitchen;
	private MovieClip ClipYellowSchoolBus;
	private MovieClip ClipYukiHouse;
	/// <summary>
	/// Maps a building id to its art clip. UpdateBuildingStates and UpdateBuildingNotification look
	/// ids up here and skip missing or null entries.
	/// </summary>
	private Dictionary<string, MovieClip> BuildingDict;
	/// <summary>
	/// Two identical level pages swap between the current and previous roles, so one can slide in
	/// while the other slides out.
	/// </summary>
	private MovieClip ClipLevelSelectorPageA;
	private MovieClip ClipLevelSelectorPageB;
	/// <summary>
	/// Page indicator; its "PageList" child sits on frame CurrentPage + 1 to mark the active page.
	/// </summary>
	private MovieClip ClipLevelSelectorPageListing;
	/// <summary>
	/// Map root with parallax layers L1, L2 and L3; L3 follows the finger, L2 moves at 30% of L3
	/// and L1 at 5%.
	/// </summary>
	private MovieClip ClipLevelSelectorMap;
	private MovieClip ClipLevelSelectorMapL1;
	private MovieClip ClipLevelSelectorMapL2;
	private MovieClip ClipLevelSelectorMapL3;
	/// <summary>
	/// Clouds drift on their own in MoveClouds and also shift with the finger while the map is
	/// dragged.
	/// </summary>
	private MovieClip ClipMap_Cloud_1;
	private MovieClip ClipMap_Cloud_2;
	private MovieClip ClipMap_Cloud_3;
	private MovieClip ClipMap_Cloud_4;
	/// <summary>
	/// Promo popup, added to the stage only by OnShowPromo and removed by OnHidePromo.
	/// </summary>
	private MovieClip ClipPromoPopup;
	/// <summary>
	/// Full-screen "Overlay" inside the promo; a click on it closes the promo.
	/// </summary>
	private MovieClip ClipPromoPopupBlocker;
	private MovieClip ClipBackButton;

	// Buttons
	private LevelButton[] NextButtons;
	private LevelButton[] CurrentButtons;

	/// <summary>
	/// Page being shown; Update eases its x toward the screen centre each frame.
	/// </summary>
	private MovieClip CurrentTileList;
	/// <summary>
	/// Page being replaced; it slides by the same step as CurrentTileList and leaves the stage once
	/// the slide settles.
	/// </summary>
	private MovieClip PreviousTileList;

	/// <summary>
	/// Regular chapter pages are 0..4; page 5 is used only by the extension chapter through
	/// OnShowTiles.
	/// </summary>
	public const int MAX_PAGES = 5;
	/// <summary>
	/// Zero-based page index fed to UpdatePage; page p covers stored levels p*12 .. p*12+11 and
	/// bonus slots p*3 .. p*3+2.
	/// </summary>
	private int CurrentPage = 0;
	/// <summary>
	/// 0 when idle, 1 while sliding to the previous page, -1 while sliding to the next. GotoPage
	/// and OnLevelSelect refuse to act while it is nonzero, and Update puts it back to 0 when the
	/// page arrives.
	/// </summary>
	private int Transitioning = 0;
	private Stage mStage;

	/// <summary>
	/// Set by UpdateVisibility; Update, LateUpdate and GotoPage do nothing while it is false.
	/// </summary>
	bool IsVisible = false;
	bool IsLevelsOpened = false;
	bool IsMetaOpened = false;
	bool IsRepairPopupOpened = false;
	bool IsPromoPopupOpened = false;

	/// <summary>
	/// Found by GameObject name in Start; supplies building data and the progress bar totals.
	/// </summary>
	MetaBalance _MetaBalance;

	/// <summary>
	/// One-shot requests read by UpdateVisibility(true) to open the tiles or the meta screen
	/// straight away; each is cleared once used.
	/// </summary>
	public bool JumpToTiles;
	public bool JumpToMeta;

	/// <summary>
	/// True when Chapter2 opened the tiles. It forces page 5, turns off paging and shows the promo
	/// popup.
	/// </summary>
	public bool IsExtensionChapter;

	/// <summary>
	/// Limits the star pop sound to one play per display; reset when the selector is shown and on
	/// each page change.
	/// </summary>
	bool PlayedStarPopSound = false;
	
	/// <summary>
	/// Lets UpdateVisibility run Start lazily the first time it is shown.
	/// </summary>
	public bool IsStarted = false;

	// COUNTER
	private int counter = 0;

	/// <summary>
	/// Press tracking for the repair button: set on press and on a successful click, reset to -1 on
	/// release.
	/// </summary>
	private float RepairPressTime = 0.0f;
	private bool IsRepairDown = false;



	/// <summary>
	/// Fifteen models per page. Indices 0-11 back the tiles Level00..Level11 and 12-14 back the
	/// bonus tiles BLevel00..BLevel02. A belongs to ClipLevelSelectorPageA and B to
	/// ClipLevelSelectorPageB.
	/// </summary>
	private LevelButton[] LevelButtonsA = new LevelButton[15];
	private LevelButton[] LevelButtonsB = new LevelButton[15];

	/// <summary>
	/// Display model for one tile. SetupLevel stores it in the tile clip's userData, and the mouse
	/// handlers read it back from there.
	/// </summary>
	private class LevelButton {
		/// <summary>
		/// 0 = released, 1 = pressed; OnLevelDown and OnLevelUp only change the frame when moving
		/// between these two values.
		/// </summary>
		public int ButtonState = 0;
		public bool ButtonLocked = false;
		public bool IsBonus = false;
		public int TileID = 0;
		/// <summary>
		/// 1 when the star has been earned, read from the Level..._S1/S2/S3 keys.
		/// </summary>
		public int Star1 = 0;
		public int Star2 = 0;
		public int Star3 = 0;
		/// <summary>
		/// 1 once the earned star has been shown before; an earned star with 0 here plays its "new"
		/// animation instead of standing gold.
		/// </summary>
		public int Star1View = 0;
		public int Star2View = 0;
		public int Star3View = 0;
		/// <summary>
		/// True only on the first display after the level became unlocked; SetupLevel then plays
		/// the unlock animation.
		/// </summary>
		public bool Unlocking = false;
		/// <summary>
		/// Text shown on the tile, for example "13" for a regular tile or "B2" for a bonus tile.
		/// </summary>
		public string Label = "01";
		/// <summary>
		/// For regular tiles this is the one-based level number passed to Game.currentLevel; for
		/// bonus tiles it is the one-based bonus index.
		/// </summary>
		public int LevelID = 1;
	}

	/// <summary>
	/// While true with no window open, Update auto-scrolls the map from the left toward 0. It is
	/// cleared when the map reaches 0 or the user drags it.
	/// </summary>
	public bool FirstLoad = true;

	// Exposed variables
	public bool WindowOpened = false;

	/// <summary>
	/// Data of the building whose repair popup is open, taken from the clicked button's userData;
	/// the repair handlers read it.
	/// </summary>
	MetaBalance.Building CurrentBuilding;

	/// <summary>
	/// Time of the last activity on the map; LateUpdate shows the Chapter 1 arrow once 6 seconds
	/// pass with no window open.
	/// </summary>
	private float IdleTimer;
	
	/// <summary>
	/// Must be called before the selector is shown, because most handlers and UpdateVisibility
	/// return early while mStage is null.
	/// </summary>
	public void SetStage(Stage stage) {
		mStage = stage;
	}

	/// <summary>
	/// Builds and wires every clip once. The order matters: ClipMeta and _MetaBalance must exist
	/// before RegisterBuilding, and both pages before RegisterLevel.
	/// </summary>
	public void Start() {
		// Every tile starts locked until UpdatePage reads its stored status.
		for( int i = 0; i < 15; i++ ) {
			LevelButtonsA[i] = new LevelButton();
			LevelButtonsA[i].ButtonLocked = true;
			LevelButtonsB[i] = new LevelButton();
			LevelButtonsB[i].ButtonLocked = true;
		}

		// Cache UI movie clips
		IsLevelsOpened = false;
		// The map loads stopped. MOUSE_DOWN on it starts a drag and MOUSE_UP ends it; Update moves
		// the layers while the drag lasts.
		ClipLevelSelectorMap = new MovieClip( "swf/NG_UI_LevelSelector.swf:Map" );
		ClipLevelSelectorMap.stopAll();
		ClipLevelSelectorMapL1 = ClipLevelSelectorMap.getChildByName( "L1" ) as MovieClip;
		ClipLevelSelectorMapL2 = ClipLevelSelectorMap.getChildByName( "L2" ) as MovieClip;
		ClipLevelSelectorMapL3 = ClipLevelSelectorMap.getChildByName( "L3" ) as MovieClip;
		ClipLevelSelectorMap.addEventListener( MouseEvent.MOUSE_DOWN, OnMapDown );
		ClipLevelSelectorMap.addEventListener( MouseEvent.MOUSE_UP, OnMapOut );

		// Clouds ignore the mouse so presses land on the map and its buttons underneath.
		ClipMap_Cloud_1 = ClipLevelSelectorMap.getChildByName( "Cloud01" ) as MovieClip; ClipMap_Cloud_1.mouseEnabled = false; ClipMap_Cloud_1.mouseChildrenEnabled = false;
		ClipMap_Cloud_2 = ClipLevelSelectorMap.getChildByName( "Cloud02" ) as MovieClip; ClipMap_Cloud_2.mouseEnabled = false; ClipMap_Cloud_2.mouseChildrenEnabled = false;
		ClipMap_Cloud_3 = ClipLevelSelectorMap.getChildByName( "Cloud03" ) as MovieClip; ClipMap_Cloud_3.mouseEnabled = false; ClipMap_Cloud_3.mouseChildrenEnabled = false;
		ClipMap_Cloud_4 = ClipLevelSelectorMap.getChildByName( "Cloud04" ) as MovieClip; ClipMap_Cloud_4.mouseEnabled = false; ClipMap_Cloud_4.mouseChildrenEnabled = false;

		// Dimming overlay, hidden here and shown by OnShowTiles behind the tile pages.
		MovieClip mcMapSelectorOverlay = ClipLevelSelectorMap.getChildByName( "Overlay" ) as MovieClip;
		mcMapSelectorOverlay.mouseEnabled = false;
		mcMapSelectorOverlay.mouseChildrenEnabled = false;
		mcMapSelectorOverlay.visible = false;
		
		MovieClip mcSoonButton = ClipLevelSelectorMapL3.getChildByName( "soon" ) as MovieClip;
		mcSoonButton.gotoAndStop( 1 );
		mcSoonButton.mouseEnabled = false;
		mcSoonButton.mouseChildrenEnabled = false;

		// TILE SELECTION FROM MAP
		MovieClip mcChapter1Button = ClipLevelSelectorMapL3.getChildByName( "Chapter1" ) as MovieClip;
		// Chapter1 and Chapter2 share OnShowTiles, which tells them apart by the clicked clip's
		// name.
		mcChapter1Button.mouseChildrenEnabled = false;
		mcChapter1Button.addEventListener( MouseEvent.CLICK, OnShowTiles );
		MovieClip mcChapter1ButtonArrow = mcChapter1Button.getChildByName( "arrow" ) as MovieClip;
		mcChapter1ButtonArrow.visible = false;

		MovieClip mcChapter2Button = ClipLevelSelectorMapL3.getChildByName( "Chapter2" ) as MovieClip;
		mcChapter2Button.mouseChildrenEnabled = false;
		mcChapter2Button.addEventListener( MouseEvent.CLICK, OnShowTiles );

		MovieClip mcMetaButton = ClipLevelSelectorMapL3.getChildByName( "Meta" ) as MovieClip;
		mcMetaButton.mouseChildrenEnabled = false;
		mcMetaButton.addEventListener( MouseEvent.CLICK, OnOpenMeta );

		// Coin counter, refreshed by UpdateCoins from the CoinRemaining key.
		ClipCoinsCounter = new MovieClip( "swf/Yuki_UI_Loading.swf:CoinsCounter" );
		MovieClipUtils.NoMouse( ClipCoinsCounter );
		ClipCoinsCounter.stopAll();
		UpdateCoins();

		// REPAIR FX
		ClipMetaRepairFX = new MovieClip( "swf/Yuki_UI_Meta.swf:FX_ButtonRepair" );
		MovieClipUtils.NoMouse( ClipMetaRepairFX );
		ClipMetaRepairFX.stopAll();
		ClipMetaRepairFX.gotoAndStop( 2 );
		( ClipMetaRepairFX.getChildByName( "head" ) as MovieClip ).visible = false;
		// Child 0 differs on frames 2 and 4, so it is fetched again after each gotoAndStop.
		// RepairFXStep1 runs at the "stop" label of the frame-2 animation and RepairFXStep2 at the
		// end of the frame-4 one.
		MovieClip mcClipMetaRepairFX = ClipMetaRepairFX.getChildAt( 0 ) as MovieClip;
		mcClipMetaRepairFX.addFrameScript( mcClipMetaRepairFX.getFrameLabel( "stop" ), RepairFXStep1 );
		ClipMetaRepairFX.gotoAndStop( 4 );
		mcClipMetaRepairFX = ClipMetaRepairFX.getChildAt( 0 ) as MovieClip;
		mcClipMetaRepairFX.addFrameScript( mcClipMetaRepairFX.getFrameLabel( "stop" ), RepairFXStep2 );

		
		// ORPHAN FX
		ClipMetaOrphanFX = new MovieClip( "swf/Yuki_UI_Meta.swf:FX_ButtonRepair" );
		// Same frame setup as the repair FX, but its callbacks are OrphanFXStep1 and
		// OrphanFXStep2, and its "head" child stops itself at its "stop" label.
		MovieClipUtils.NoMouse( ClipMetaOrphanFX );
		ClipMetaOrphanFX.stopAll();
		ClipMetaOrphanFX.gotoAndStop( 2 );
		( ClipMetaOrphanFX.getChildByName( "head" ) as MovieClip ).addFrameScript( ( ClipMetaOrphanFX.getChildByName( "head" ) as MovieClip ).getFrameLabel( "stop" ), Stop );
		mcClipMetaRepairFX = ClipMetaOrphanFX.getChildAt( 0 ) as MovieClip;
		mcClipMetaRepairFX.addFrameScript( mcClipMetaRepairFX.getFrameLabel( "stop" ), OrphanFXStep1 );
		ClipMetaOrphanFX.gotoAndStop( 4 );
		mcClipMetaRepairFX = ClipMetaOrphanFX.getChildAt( 0 ) as MovieClip;
		mcClipMetaRepairFX.addFrameScript( mcClipMetaRepairFX.getFrameLabel( "stop" ), OrphanFXStep2 );
		
		ClipMeta = new MovieClip( "swf/Yuki_UI_Meta.swf:Meta" );
		ClipMeta.stopAll();
		
		// Both fills, their icons and their fx clips are cached here; the fx clips stop at "stop"
		// after being replayed from frame 2.
		ClipMetaProgressBar = new MovieClip( "swf/Yuki_UI_Meta.swf:MetaProgressBar" );
		MovieClipUtils.NoMouse( ClipMetaProgressBar );
		ClipMetaProgressBar.stopAll();
		_ClipMetaProgress = ClipMetaProgressBar.getChildByName( "progressbar" ) as MovieClip;
		_ClipMetaProgressBarPeople = ClipMetaProgressBar.getChildByName( "progressbar" ).getChildByName( "progress_people" ) as MovieClip;
		_ClipMetaProgressBarPeopleIcon = ClipMetaProgressBar.getChildByName( "progressbar" ).getChildByName( "PeopleIcon" ) as MovieClip;
		_ClipMetaProgressBarPeopleFx = ClipMetaProgressBar.getChildByName( "progressbar" ).getChildByName( "fx1" ) as MovieClip;
		_ClipMetaProgressBarPeopleFx.addFrameScript( _ClipMetaProgressBarPeopleFx.getFrameLabel( "stop" ), Stop );
		_ClipMetaProgressBarHappy = ClipMetaProgressBar.getChildByName( "progressbar" ).getChildByName( "progress_happy" ) as MovieClip;
		_ClipMetaProgressBarHappyIcon = ClipMetaProgressBar.getChildByName( "progressbar" ).getChildByName( "HappyIcon" ) as MovieClip;
		_ClipMetaProgressBarHappyFx = ClipMetaProgressBar.getChildByName( "progressbar" ).getChildByName( "fx2" ) as MovieClip;
		_ClipMetaProgressBarHappyFx.addFrameScript( _ClipMetaProgressBarHappyFx.getFrameLabel( "stop" ), Stop );
		
		
		// When no MetaBalance object exists, building buttons get no userData and CurrentBuilding
		// cannot be filled from them.
		GameObject metaBalanceGO = GameObject.Find( "MetaBalance" );
		if( metaBalanceGO != null ) {
			_MetaBalance = metaBalanceGO.GetComponent<MetaBalance>();
		}

		// Each call wires the "<id>Btn" child for clicks and returns the "<id>" art clip.
		ClipDorm1 = RegisterBuilding( "Dorm1" );
		ClipDorm2 = RegisterBuilding( "Dorm2" );
		ClipDorm3 = RegisterBuilding( "Dorm3" );
		ClipDorm4 = RegisterBuilding( "Dorm4" );
		ClipAuditorium = RegisterBuilding( "Auditorium" );
		ClipYard = RegisterBuilding( "Yard" );
		ClipSchool = RegisterBuilding( "School" );
		ClipChurch = RegisterBuilding( "Church" );
		ClipNursery = RegisterBuilding( "Nursery" );
		ClipKitchen = RegisterBuilding( "Kitchen" );
		ClipYellowSchoolBus = RegisterBuilding( "YellowSchoolBus" );
		ClipYukiHouse = RegisterBuilding( "YukiHouse" );

		// Keys must match the ids used by UpdateAllBuildingStates and
		// UpdateAllBuildingNotification, or those buildings are skipped.
		BuildingDict = new Dictionary<string, MovieClip>();
		BuildingDict.Add( "Dorm1", ClipDorm1 );
		BuildingDict.Add( "Dorm2", ClipDorm2 );
		BuildingDict.Add( "Dorm3", ClipDorm3 );
		BuildingDict.Add( "Dorm4", ClipDorm4 );
		BuildingDict.Add( "Auditorium", ClipAuditorium );
		BuildingDict.Add( "Yard", ClipYard );
		BuildingDict.Add( "School", ClipSchool );
		BuildingDict.Add( "Church", ClipChurch );
		BuildingDict.Add( "Nursery", ClipNursery );
		BuildingDict.Add( "Kitchen", ClipKitchen );
		BuildingDict.Add( "YellowSchoolBus", ClipYellowSchoolBus );
		BuildingDict.Add( "YukiHouse", ClipYukiHouse );

		// The popup starts hidden; OnShowRepair and OnHideRepair toggle it.
		ClipMetaRepair = ClipMeta.getChildByName( "RepairPopup" ) as MovieClip;
		ClipMetaRepair.visible = false;
		
		ClipMetaRepairBtn = ClipMetaRepair.getChildByName( "RepairBtn" ) as MovieClip;
		// Press, leave and release only switch the button's frame; CLICK runs the actual repair.
		ClipMetaRepairBtn.addEventListener( MouseEvent.MOUSE_DOWN, OnButtonDown );
		ClipMetaRepairBtn.addEventListener( MouseEvent.MOUSE_LEAVE, OnButtonUp );
		ClipMetaRepairBtn.addEventListener( MouseEvent.MOUSE_UP, OnButtonUp );
		ClipMetaRepairBtn.addEventListener( MouseEvent.CLICK, OnRepair ); 
		ClipMetaRepairBtn.addFrameScript(ClipMetaRepairBtn.getFrameLabel("Up"), Stop); 
		ClipMetaRepairBtn.mouseChildrenEnabled = false;
		
		// The info panel ignores the mouse so it cannot swallow presses meant for the button.
		MovieClip mcClipMetaRepairNoMouse = ClipMetaRepair.getChildByName( "infos" ) as MovieClip;
		mcClipMetaRepairNoMouse.mouseEnabled = false;
		mcClipMetaRepairNoMouse.mouseChildrenEnabled = false;
		
		// A click anywhere on the back overlay closes the repair popup.
		MovieClip mcMetaRepairBackOverlay = ClipMetaRepair.getChildByName( "BackOverlay" ) as MovieClip;
		mcMetaRepairBackOverlay.mouseChildrenEnabled = false;
		mcMetaRepairBackOverlay.addEventListener( MouseEvent.CLICK, OnHideRepair );

		// The page listing ignores the mouse and starts on frame 1, which marks page 0.
		ClipLevelSelectorPageListing = new MovieClip( "swf/NG_UI_LevelSelector.swf:PageListing" );
		MovieClipUtils.NoMouse( ClipLevelSelectorPageListing );
		ClipLevelSelectorPageListing.stopAll();
		MovieClip mcPageList = ClipLevelSelectorPageListing.getChildByName( "PageList" ) as MovieClip;
		mcPageList.gotoAndStop( 1 );

		// LOAD PAGE 1 AND PAGE2
		ClipLevelSelectorPageA = new MovieClip( "swf/NG_UI_LevelSelector.swf:LevelList" );
		// Both pages come from the same LevelList symbol, so tile names and children match and
		// either page can show any page's data.
		ClipLevelSelectorPageA.stopAll();
		ClipLevelSelectorPageB = new MovieClip( "swf/NG_UI_LevelSelector.swf:LevelList" );
		ClipLevelSelectorPageB.stopAll();
		CurrentTileList = ClipLevelSelectorPageA;
		PreviousTileList = ClipLevelSelectorPageB;

		// Mouse-transparent on both pages; ApplyData shows it only on page 0.
		MovieClip VideoA = ClipLevelSelectorPageA.getChildByName( "VIDEO" ) as MovieClip;
		VideoA.mouseEnabled = false;
		VideoA.mouseChildrenEnabled = false;

		MovieClip VideoB = ClipLevelSelectorPageB.getChildByName( "VIDEO" ) as MovieClip;
		VideoB.mouseEnabled = false;
		VideoB.mouseChildrenEnabled = false;

		// A is centred and B is parked 1.5 screen widths to the right. For a scaled width of 1000,
		// B sits at x 1500, fully off screen.
		MovieClipUtils.SetPosition( ClipLevelSelectorPageA, SpriteAlignment.Center );
		ClipLevelSelectorPageB.x = MovieClipUtils.ScreenWidthScaled + MovieClipUtils.ScreenWidthScaled / 2f;
		ClipLevelSelectorPageB.y = MovieClipUtils.ScreenHeightScaled / 2f;
		MovieClipUtils.SetPosition( ClipLevelSelectorPageListing, SpriteAlignment.Center );

		ClipPromoPopup = new MovieClip( "swf/NG_UI_LevelSelector.swf:PromoPopup" );
		ClipPromoPopup.stopAll();
		MovieClipUtils.SetPosition( ClipPromoPopup, SpriteAlignment.Center );
		// The blocker overlay covers the screen behind the promo, so clicks outside its buttons
		// close it.
		ClipPromoPopupBlocker = ClipPromoPopup.getChildByName( "Overlay" ) as MovieClip;
		ClipPromoPopupBlocker.addEventListener( MouseEvent.CLICK, OnHidePromo );
		
		// The download button uses the shared press and release handlers only for the frame
		// change; CLICK opens the store page.
		MovieClip mcDownloadBtn = ClipPromoPopup.getChildByName( "download" ) as MovieClip;
		mcDownloadBtn.addEventListener( MouseEvent.MOUSE_DOWN, OnButtonDown );
		mcDownloadBtn.addEventListener( MouseEvent.MOUSE_LEAVE, OnButtonUp );
		mcDownloadBtn.addEventListener( MouseEvent.MOUSE_UP, OnButtonUp );
		mcDownloadBtn.addEventListener( MouseEvent.CLICK, OnDownloadPromo );
		mcDownloadBtn.addFrameScript(mcDownloadBtn.getFrameLabel("Up"), Stop);
		mcDownloadBtn.mouseChildrenEnabled = false;

		// Promo info is mouse-transparent; its four sample tiles stop at "Up" like real tiles.
		MovieClip mcPromoNoMouse = ClipPromoPopup.getChildByName( "infos" ) as MovieClip;
		MovieClipUtils.NoMouse( mcPromoNoMouse );

		( mcPromoNoMouse.getChildByName( "PromoLvl1" ) as MovieClip ).addFrameScript( ( mcPromoNoMouse.getChildByName( "PromoLvl1" ) as MovieClip ).getFrameLabel( "Up" ), Stop );
		( mcPromoNoMouse.getChildByName( "PromoLvl2" ) as MovieClip ).addFrameScript( ( mcPromoNoMouse.getChildByName( "PromoLvl2" ) as MovieClip ).getFrameLabel( "Up" ), Stop );
		( mcPromoNoMouse.getChildByName( "PromoLvl3" ) as MovieClip ).addFrameScript( ( mcPromoNoMouse.getChildByName( "PromoLvl3" ) as MovieClip ).getFrameLabel( "Up" ), Stop );
		( mcPromoNoMouse.getChildByName( "PromoLvl4" ) as MovieClip ).addFrameScript( ( mcPromoNoMouse.getChildByName( "PromoLvl4" ) as MovieClip ).getFrameLabel( "Up" ), Stop );

		// Only the first sample tile's unlock animation plays the unlock sound; the others just
		// stop at "stop".
		MovieClip mcPromoDetailMc = mcPromoNoMouse.getChildByName( "PromoLvl1" ) as MovieClip;
		( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).addFrameScript( ( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).getFrameLabel( "stop" ), Stop );
		( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).addFrameScript( ( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).getFrameLabel( "UnlockSound" ), UnlockSound );

		mcPromoDetailMc = mcPromoNoMouse.getChildByName( "PromoLvl2" ) as MovieClip;
		( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).addFrameScript( ( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).getFrameLabel( "stop" ), Stop );


		mcPromoDetailMc = mcPromoNoMouse.getChildByName( "PromoLvl3" ) as MovieClip;
		( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).addFrameScript( ( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).getFrameLabel( "stop" ), Stop );

		mcPromoDetailMc = mcPromoNoMouse.getChildByName( "PromoLvl4" ) as MovieClip;
		( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).addFrameScript( ( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).getFrameLabel( "stop" ), Stop );

		// Cache all UI references
		for( int LevelID = 0; LevelID < 12; LevelID++ ) {
			// Builds "Level00" to "Level11": the "0" is added only for single digits, so 7 gives
			// "Level07". Both pages are wired, since either may become current.
			string sTiles = "Level";

			if( LevelID < 10 ) {
				sTiles += "0";
			}
			sTiles += LevelID.ToString();

			RegisterLevel( ClipLevelSelectorPageA, sTiles );
			RegisterLevel( ClipLevelSelectorPageB, sTiles );
		}

		// Same naming for the three bonus tiles: "BLevel00", "BLevel01" and "BLevel02".
		for( int LevelID = 0; LevelID < 3; LevelID++ ) {
			string sTiles = "BLevel";

			if( LevelID < 10 ) {
				sTiles += "0";
			}
			sTiles += LevelID.ToString();

			RegisterLevel( ClipLevelSelectorPageA, sTiles );
			RegisterLevel( ClipLevelSelectorPageB, sTiles );
		}

		OnHideTiles( null );

		// The back button starts hidden; LateUpdate chooses its visibility and icon every frame.
		ClipBackButton = new MovieClip( "swf/NG_UI_LevelSelector.swf:BackBtn" );
		ClipBackButton.mouseChildrenEnabled = false;
		ClipBackButton.addEventListener( MouseEvent.MOUSE_UP, OnButtonUp );
		ClipBackButton.addEventListener( MouseEvent.MOUSE_LEAVE, OnButtonUp );
		ClipBackButton.addEventListener( MouseEvent.MOUSE_DOWN, OnButtonDown );
		ClipBackButton.addEventListener( MouseEvent.CLICK, OnBackButton );
		ClipBackButton.addFrameScript(ClipBackButton.getFrameLabel("Up"), Stop);
		// Placed in the bottom-left corner here and re-placed every frame in Update.
		MovieClipUtils.SetPosition( ClipBackButton, SpriteAlignment.BottomLeft );
		ClipBackButton.stopAll();
		ClipBackButton.gotoAndStop( "Up" );
		ClipBackButton.visible = false;
		ClipBackButton.getChildByName( "Overlay" ).visible = false;
		ClipBackButton.getChildByName( "notif" ).visible = false;

		RegisterRepairPopupFX();

		// Set last, so UpdateVisibility only skips Start after the whole setup has run.
		IsStarted = true;
	}

	/// <summary>
	/// Each cloud moves right at its own speed from the camera manager. Once it passes the right
	/// edge plus 100 it wraps to minus width minus 100; with width 1000, a cloud at x 1101 jumps to
	/// -1100.
	/// </summary>
	void MoveClouds() {
		if( ClipMap_Cloud_1 != null ) {
			ClipMap_Cloud_1.x += Time.deltaTime * SwfCameraManager.Instance.CloudSpeed.Cloud_1_Speed;
			ClipMap_Cloud_2.x += Time.deltaTime * SwfCameraManager.Instance.CloudSpeed.Cloud_2_Speed;
			ClipMap_Cloud_3.x += Time.deltaTime * SwfCameraManager.Instance.CloudSpeed.Cloud_3_Speed;
			ClipMap_Cloud_4.x += Time.deltaTime * SwfCameraManager.Instance.CloudSpeed.Cloud_4_Speed;
		}

		// The wrap is tested each frame after the move, so a cloud always reappears off screen on
		// the left.
		if( ClipMap_Cloud_1.x > MovieClipUtils.ScreenWidthScaled + 100 ) {
			ClipMap_Cloud_1.x = -MovieClipUtils.ScreenWidthScaled - 100;
		}

		if( ClipMap_Cloud_2.x > MovieClipUtils.ScreenWidthScaled + 100 ) {
			ClipMap_Cloud_2.x = -MovieClipUtils.ScreenWidthScaled - 100;
		}

		if( ClipMap_Cloud_3.x > MovieClipUtils.ScreenWidthScaled + 100 ) {
			ClipMap_Cloud_3.x = -MovieClipUtils.ScreenWidthScaled - 100;
		}

		if( ClipMap_Cloud_4.x > MovieClipUtils.ScreenWidthScaled + 100 ) {
			ClipMap_Cloud_4.x = -MovieClipUtils.ScreenWidthScaled - 100;
		}
	}

	/// <summary>
	/// Gives each cloud a random x between minus and plus the scaled screen width, so every showing
	/// starts with a different layout.
	/// </summary>
	void InitCloudsPosition() {
		ClipMap_Cloud_1.x = UnityEngine.Random.Range( -MovieClipUtils.ScreenWidthScaled, MovieClipUtils.ScreenWidthScaled );
		ClipMap_Cloud_2.x = UnityEngine.Random.Range( -MovieClipUtils.ScreenWidthScaled, MovieClipUtils.ScreenWidthScaled );
		ClipMap_Cloud_3.x = UnityEngine.Random.Range( -MovieClipUtils.ScreenWidthScaled, MovieClipUtils.ScreenWidthScaled );
		ClipMap_Cloud_4.x = UnityEngine.Random.Range( -MovieClipUtils.ScreenWidthScaled, MovieClipUtils.ScreenWidthScaled );
	}


	/// <summary>
	/// Looks up two children of ClipMeta. "&lt;id&gt;Btn" is the click target and gets the building
	/// data in userData; "&lt;id&gt;" is the art, made mouse-transparent and returned, or null when
	/// absent. For "Dorm1" these are "Dorm1Btn" and "Dorm1".
	/// </summary>
	MovieClip RegisterBuilding( string id ) {
		MovieClip mcBuild = null;

		// A missing button is only logged, so the art clip can still be returned without a click
		// target.
		mcBuild = ClipMeta.getChildByName( id + "Btn" ) as MovieClip;
		if( mcBuild != null ) {
			if( ( _MetaBalance ) != null ) {
				mcBuild.userData = _MetaBalance.GetBuilding( id );
			}
			mcBuild.mouseChildrenEnabled = false;
			mcBuild.addEventListener( MouseEvent.CLICK, OnBuildingSelected );
		} else {
			Debug.Log( "failed: " + id + "Btn" );
		}

		MovieClip mcBuilding = ClipMeta.getChildByName( id ) as MovieClip;
		if( mcBuilding != null ) {
			mcBuilding.mouseEnabled = false;
			mcBuilding.mouseChildrenEnabled = false;
			return mcBuilding;
		} else
			return null;
	}

	/// <summary>
	/// Walks the labels Step1 to Step5 and adds FX to each step's first child, stopping at the
	/// first label the clip lacks (getFrameLabel below 1).
	/// </summary>
	void TryAddingFXOnBuilding( MovieClip mc ) {
		for( int ii = 0; ii < 5; ii++ ) {
			string label = "Step" + ( ii + 1 );
			int frameFound = mc.getFrameLabel( label );
			if( frameFound < 1 )
				break;

			// The building has to sit on the step's frame, because the child holding that step's
			// FX placeholders only exists there.
			mc.gotoAndStop( label );
			if( mc == null )
				break;

			TryAddingFX( mc.getChildAt( 0 ) as MovieClip );
		}
	}

	/// <summary>
	/// Fills named placeholder children with animation clips. A placeholder is filled only while it
	/// is empty (numChildren == 0), so calling this again for the same frame adds nothing.
	/// </summary>
	void TryAddingFX( MovieClip building ) {
		// Loop through each node to add playing anims asynchronously
		// This is to avoid each node having the same exact movement as others
		MovieClip fx = building.getChildByName( "Orphelin_01" ) as MovieClip;
		if( ( fx != null ) && ( fx.numChildren == 0 ) ) {
			MovieClip mcFX = new MovieClip( "swf/Yuki_UI_Meta.swf:Anim_Orphelin_01" );
			MovieClipUtils.NoMouse( mcFX );
			mcFX.stopAll();
			mcFX.visible = true;
			fx.addChild( mcFX );
			// Staggers the first orphan animation by 70 frames per instance created (0, 70, 140
			// ...) through the class-wide counter, so neighbours do not move in step.
			mcFX.gotoAndPlay( counter * 70 );
			mcFX.playAll();
			counter++;
		}

		fx = building.getChildByName( "Orphelin_02" ) as MovieClip;
		if( ( fx != null ) && ( fx.numChildren == 0 ) ) {
			MovieClip mcFX = new MovieClip( "swf/Yuki_UI_Meta.swf:Anim_Orphelin_02" );
			MovieClipUtils.NoMouse( mcFX );
			mcFX.stopAll();
			mcFX.visible = true;
			mcFX.playAll();
			fx.addChild( mcFX );
		}

		fx = building.getChildByName( "Orphelin_03" ) as MovieClip;
		if( ( fx != null ) && ( fx.numChildren == 0 ) ) {
			MovieClip mcFX = new MovieClip( "swf/Yuki_UI_Meta.swf:Anim_Orphelin_03" );
			MovieClipUtils.NoMouse( mcFX );
			mcFX.stopAll();
			mcFX.visible = true;
			mcFX.playAll();
			fx.addChild( mcFX );
			// The third orphan animation starts on a random frame from 1 to 24, since the integer
			// Random.Range excludes its upper bound.
			mcFX.gotoAndPlay( UnityEngine.Random.Range( 1, 25 ) );
		}

		for( int ii = 0; ii < 5; ii++ ) {
			// The suffix runs "_01" to "_05", so up to five placeholders of each kind are filled,
			// for example "Smoke2_03" or "Fire1_05".
			string tag = "_0" + ( ii + 1 );

			fx = building.getChildByName( "Smoke2" + tag ) as MovieClip;
			if( ( fx != null ) && ( fx.numChildren == 0 ) ) {
				MovieClip mcFX = new MovieClip( "swf/Yuki_UI_Meta.swf:Anim_Smoke2" );
				MovieClipUtils.NoMouse( mcFX );
				mcFX.stopAll();
				mcFX.visible = true;
				mcFX.playAll();
				fx.addChild( mcFX );
			}

			fx = building.getChildByName( "Fire1" + tag ) as MovieClip;
			if( ( fx != null ) && ( fx.numChildren == 0 ) ) {
				MovieClip mcFX = new MovieClip( "swf/Yuki_UI_Meta.swf:Anim_fire1" );
				MovieClipUtils.NoMouse( mcFX );
				mcFX.stopAll();
				mcFX.visible = true;
				mcFX.playAll();
				fx.addChild( mcFX );
			}

			fx = building.getChildByName( "Fire2" + tag ) as MovieClip;
			if( ( fx != null ) && ( fx.numChildren == 0 ) ) {
				MovieClip mcFX = new MovieClip( "swf/Yuki_UI_Meta.swf:Anim_fire2" );
				MovieClipUtils.NoMouse( mcFX );
				mcFX.stopAll();
				mcFX.visible = true;
				mcFX.playAll();
				fx.addChild( mcFX );
			}

			fx = building.getChildByName( "Braise02" + tag ) as MovieClip;
			if( ( fx != null ) && ( fx.numChildren == 0 ) ) {
				MovieClip mcFX = new MovieClip( "swf/Yuki_UI_Meta.swf:Anim_Braise02" );
				MovieClipUtils.NoMouse( mcFX );
				mcFX.stopAll();
				mcFX.visible = true;
				mcFX.playAll();
				fx.addChild( mcFX );
			}

			fx = building.getChildByName( "Braise01" + tag ) as MovieClip;
			if( ( fx != null ) && ( fx.numChildren == 0 ) ) {
				MovieClip mcFX = new MovieClip( "swf/Yuki_UI_Meta.swf:Anim_Braise01" );
				MovieClipUtils.NoMouse( mcFX );
				mcFX.stopAll();
				mcFX.visible = true;
				mcFX.playAll();
				fx.addChild( mcFX );
			}

			fx = building.getChildByName( "Pollen" + tag ) as MovieClip;
			if( ( fx != null ) && ( fx.numChildren == 0 ) ) {
				MovieClip mcFX = new MovieClip( "swf/Yuki_UI_Meta.swf:Anim_Pollen" );
				MovieClipUtils.NoMouse( mcFX );
				mcFX.stopAll();
				mcFX.visible = true;
				mcFX.playAll();
				fx.addChild( mcFX );
			}

			fx = building.getChildByName( "Pollen2" + tag ) as MovieClip;
			if( ( fx != null ) && ( fx.numChildren == 0 ) ) {
				MovieClip mcFX = new MovieClip( "swf/Yuki_UI_Meta.swf:Anim_Pollen2" );
				MovieClipUtils.NoMouse( mcFX );
				mcFX.stopAll();
				mcFX.visible = true;
				mcFX.playAll();
				fx.addChild( mcFX );
			}

			fx = building.getChildByName( "Butterfly_Front" + tag ) as MovieClip;
			if( ( fx != null ) && ( fx.numChildren == 0 ) ) {
				MovieClip mcFX = new MovieClip( "swf/Yuki_UI_Meta.swf:Anim_Butterfly_front" );
				MovieClipUtils.NoMouse( mcFX );
				mcFX.stopAll();
				mcFX.visible = true;
				mcFX.playAll();
				fx.addChild( mcFX );
			}

			fx = building.getChildByName( "Butterfly_Behind" + tag ) as MovieClip;
			if( ( fx != null ) && ( fx.numChildren == 0 ) ) {
				MovieClip mcFX = new MovieClip( "swf/Yuki_UI_Meta.swf:Anim_Butterfly_Behind" );
				MovieClipUtils.NoMouse( mcFX );
				mcFX.stopAll();
				mcFX.visible = true;
				mcFX.playAll();
				fx.addChild( mcFX );
			}
		}
	}

	/// <summary>
	/// Removes the building click listener from the ClipMeta child named exactly id; the return
	/// value is always null.
	/// </summary>
	MovieClip UnRegisterBuilding( string id ) {
		MovieClip mcBuild = null;
		mcBuild = ClipMeta.getChildByName( id ) as MovieClip;
		if( mcBuild != null ) {
			mcBuild.removeEventListener( MouseEvent.CLICK, OnBuildingSelected );
		}
		return null;
	}

	/// <summary>
	/// Closes one layer per press, innermost first: tiles, then the repair popup, then the meta
	/// screen, then the credits. Escape in Update checks the promo first and the repair popup
	/// before the tiles.
	/// </summary>
	void OnBackButton( CEvent evt ) {
		if( LoadingProgressScript.IsLoading ) {
			return;
		}

		MovieClip target = (MovieClip)evt.target;
		if( target == null ) {
			return;
		}
		if(IsLevelsOpened) {
			OnHideTiles(evt);
		}
		else if(IsRepairPopupOpened) {
			OnHideRepair(evt);
		}
		else if(IsMetaOpened) {
			OnHideMeta(evt);
		}
		else if(SwfCameraManager.MainScreen.IsInCredits) {
			SwfCameraManager.MainScreen.CloseCredits();
		}
	}

	/// <summary>
	/// Only the repair button changes frame here. It shows "LockedDown" when all upgrades are done
	/// or coins are short, otherwise "Down". For example, with 3 upgrades and Repairs_Dorm1 at 3 it
	/// shows LockedDown.
	/// </summary>
	void OnButtonDown( CEvent evt ) {
		if( LoadingProgressScript.IsLoading ) {
			return;
		}

		MovieClip target = (MovieClip)evt.target;
		if( target == null ) {
			return;
		}

		string frame = "";
		// The press time is taken only on the first down, so repeated down events do not restart
		// it.
		if( target == ClipMetaRepairBtn ) {
			if( !IsRepairDown ) {
				IsRepairDown = true;
				RepairPressTime = Time.time;
			}
			// REPAIR
			int curLevel = PlayerPrefs.GetInt( "Repairs_" + CurrentBuilding.BuildingID );
			int curCoin = PlayerPrefs.GetInt( "CoinRemaining" );
			if( curLevel >= CurrentBuilding.NbOfUpgrades || curCoin < CurrentBuilding.UpgradeCost ) {
				frame = "Locked";
			}
			target.gotoAndStop( frame + "Down" );

			TextField coinCost = ClipMetaRepairBtn.getChildByName( "PlacesCost" ) as TextField;
			MovieClip star = ClipMetaRepairBtn.getChildByName( "star" ) as MovieClip;
			// Cost text and star are hidden once the building has no upgrades left, since there is
			// nothing more to pay for.
			if( curLevel >= CurrentBuilding.NbOfUpgrades ) {
				coinCost.visible = false;
				star.visible = false;
			} else {
				coinCost.visible = true;
				star.visible = true;
			}
		}
	}

	/// <summary>
	/// Clears the press tracking before any target check, so every release resets it. OnRepair also
	/// calls this so the button's frame follows the new coin balance.
	/// </summary>
	void OnButtonUp( CEvent evt ) {
		if( LoadingProgressScript.IsLoading ) {
			return;
		}

		IsRepairDown = false;
		RepairPressTime = -1;

		MovieClip target = evt.target as MovieClip;
		if( target == null ) {
			return;
		}

		// The frame prefix is "Locked" for an unaffordable or finished repair, giving "LockedUp"
		// or "Up".
		string frame = "";
		if( target == ClipMetaRepairBtn ) {
			// REPAIR
			int curLevel = PlayerPrefs.GetInt( "Repairs_" + CurrentBuilding.BuildingID );
			int curCoin = PlayerPrefs.GetInt( "CoinRemaining" );

			if( curLevel >= CurrentBuilding.NbOfUpgrades || curCoin < CurrentBuilding.UpgradeCost ) {
				frame = "Locked";
			}

			TextField coinCost = ClipMetaRepairBtn.getChildByName( "PlacesCost" ) as TextField;
			MovieClip star = ClipMetaRepairBtn.getChildByName( "star" ) as MovieClip;
			ClipMetaRepairBtn.gotoAndStop( frame + "Up" );

			if( curLevel >= CurrentBuilding.NbOfUpgrades ) {
				coinCost.visible = false;
				star.visible = false;
			} else {
				coinCost.visible = true;
				star.visible = true;
			}

		}
	}

	/// <summary>
	/// Passes the clicked building button on; its userData must hold building data for
	/// OnShowRepair.
	/// </summary>
	void OnBuildingSelected( CEvent evt ) {
		if( LoadingProgressScript.IsLoading ) {
			return;
		}

		MovieClip Building = evt.target as MovieClip;

		OnShowRepair( Building );
		SwfCameraManager.Instance.PlaySound( "ClickFront" );
	}

	/// <summary>
	/// Does nothing while a repair popup is already open. CurrentBuilding must be set before
	/// UpdateRepairPopupInfo and the cost checks below, which all read it.
	/// </summary>
	void OnShowRepair( MovieClip aBuilding ) {
		if( IsRepairPopupOpened ) {
			return;
		}

		SwfCameraManager.Instance.PlaySound( "ClickFront" );
		ClipMetaRepair.visible = true;
		IsRepairPopupOpened = true;
		CurrentBuilding = aBuilding.userData as MetaBalance.Building;
		GoogleUniversalAnalytics.Instance.sendAppScreenHit( "Meta_Repair_" + CurrentBuilding.BuildingID );
		UpdateRepairPopupInfo();

		string frame = "";

		int curLevel = PlayerPrefs.GetInt( "Repairs_" + CurrentBuilding.BuildingID );
		int curCoin = PlayerPrefs.GetInt( "CoinRemaining" );
		// Same lock rule as the press handlers, so the button opens on the right frame before any
		// interaction.
		if( curLevel >= CurrentBuilding.NbOfUpgrades || curCoin < CurrentBuilding.UpgradeCost ) {
			frame = "Locked";
		}

		TextField coinCost = ClipMetaRepairBtn.getChildByName( "PlacesCost" ) as TextField;
		MovieClip star = ClipMetaRepairBtn.getChildByName( "star" ) as MovieClip;
		ClipMetaRepairBtn.gotoAndStop( frame + "Up" );

		if( curLevel >= CurrentBuilding.NbOfUpgrades ) {
			coinCost.visible = false;
			star.visible = false;
		} else {
			coinCost.visible = true;
			star.visible = true;
		}
	}

	/// <summary>
	/// Request flag set by TryPromptRating and consumed by the next Update, which asks for a review
	/// and clears it.
	/// </summary>
	bool _tryPrompt = false;
	public void TryPromptRating() {
		_tryPrompt = true;
	}

	/// <summary>
	/// Hiding kills every top-level clip and marks the selector invisible. Showing is ignored while
	/// already visible, runs Start if needed, rebuilds the map scene and honours the jump flags.
	/// </summary>
	public void UpdateVisibility( bool display ) {
		if( mStage == null ) {
			return;
		}

		if( !display ) {
			MovieClipUtils.Kill( ClipBackButton );
			MovieClipUtils.Kill( ClipCoinsCounter );
			MovieClipUtils.Kill( ClipLevelSelectorPageA );
			MovieClipUtils.Kill( ClipLevelSelectorPageB );
			MovieClipUtils.Kill( ClipLevelSelectorPageListing );
			MovieClipUtils.Kill( ClipLevelSelectorMap );
			MovieClipUtils.Kill( ClipMeta );
			MovieClipUtils.Kill( ClipMetaProgressBar );
			MovieClipUtils.Kill( ClipPromoPopup );
			MovieClipUtils.Kill( ClipMetaProgressBar );
			MovieClipUtils.Kill( ClipMetaProgressBar );
			MovieClipUtils.Kill( ClipMetaRepairFX );
			MovieClipUtils.Kill( ClipMetaOrphanFX );

			IsVisible = false;
		} else {
			// Without this check, repeated show calls would re-add the clips and replay the entry
			// setup.
			if( IsVisible ) {
				return;
			}

			if(!IsStarted) {
				Start ();
			}

			if( ClipLevelSelectorPageA != null ) {
				// STOP ANY VICTORY MUSIC STILL RUNNING
				if( Game.VictoryJingle != null ) {
					Game.VictoryJingle.Stop();
				}

				FlurryAnalytics.Instance().LogEvent( "LevelSelector" );

				// A fresh showing may play the star pop sound again and gets new random cloud
				// positions.
				PlayedStarPopSound = false;
				InitCloudsPosition();

				// And display new levels
				mStage.addChild( ClipLevelSelectorMap );
				ClipLevelSelectorMap.visible = true;
				ClipCoinsCounter.visible = false;

				// Resets the tile state when the tiles were left open before the selector was
				// hidden; it does nothing otherwise.
				OnHideTiles( null );

				// Directly hide the arrow over Chapter 1 button
				MovieClip mcChapter1Button = ClipLevelSelectorMapL3.getChildByName( "Chapter1" ) as MovieClip;
				// The idle arrow starts hidden and stopped; LateUpdate shows it again after 6 idle
				// seconds.
				MovieClip mcChapter1ButtonArrow = mcChapter1Button.getChildByName( "arrow" ) as MovieClip;
				mcChapter1ButtonArrow.visible = false;
				mcChapter1ButtonArrow.stopAll();
				
				mStage.addChild( ClipCoinsCounter );
				UpdateCoins();
				mStage.addChild( ClipBackButton );

				// During the intro the repair popup for Dorm1 opens at once, so the first repair
				// comes before anything else.
				if( Game.currentLevelType == Game.LevelType.Intro ) {
					OnShowRepair(ClipMeta.getChildByName( "Dorm1Btn" ) as MovieClip);
				}

				if( JumpToTiles ) {
					// The open flag is forced false first so the guard at the top of OnShowTiles
					// cannot skip the jump; the meta branch does the same with IsMetaOpened.
					IsLevelsOpened = false;
					OnHideMeta( null );
					OnShowTiles( null );
					JumpToTiles = false;
					SwfCameraManager.MainScreen.UpdateVisibility( false );
				} else if( JumpToMeta ) {
					OnHideTiles( null );
					IsMetaOpened = false;
					OnOpenMeta( null );
					JumpToMeta = false;
					SwfCameraManager.MainScreen.UpdateVisibility( false );
				} else {
					SwfCameraManager.MainScreen.UpdateVisibility( true );
					IdleTimer = Time.time;
				}

				// On the first arrival outside the intro, and only while the map has never been
				// dragged to its left end, L3 is placed at -682 so Update auto-scrolls it to 0.
				// Here L2 = -204.6 and L1 = -34.1.
				if( ( Game.currentLevelType != Game.LevelType.Intro ) && ( FirstLoad == true ) ) {
					int bScrolled = PlayerPrefs.GetInt( "Scrolled", 0 );
					if( bScrolled == 0 ) {
						ClipLevelSelectorMapL3.x = -682;
						ClipLevelSelectorMapL2.x = ClipLevelSelectorMapL3.x * 0.3f;
						ClipLevelSelectorMapL1.x = ClipLevelSelectorMapL3.x * 0.05f;
					}
				}
				// The cross-promo camera is turned off while an outro is running.
				if( SwfCameraManager.Instance.IsInOutro ) {
					SwfCameraManager.Instance.CrossPromoCam.enabled = false;
				}

				IsVisible = true;
			}
		}
	}

	/// <summary>
	/// Copies the stored coin count into the counter's text field, defaulting to 0 when none is
	/// stored.
	/// </summary>
	void UpdateCoins() {
		int coins = PlayerPrefs.GetInt( "CoinRemaining", 0 );
		TextField mcCoinsTxt = ClipCoinsCounter.getChildByName( "CoinsTxt" ) as TextField;
		mcCoinsTxt.text = coins.ToString();
	}

	/// <summary>
	/// Wires one tile on one page. The tile stops at "Up". Each star starts at frame 1, stops at
	/// "gold" and calls StarPopSound at "sound". The unlock animation stops at "stop" and sounds at
	/// "UnlockSound". The tile gets the mouse handlers, and its children ignore the mouse.
	/// </summary>
	void RegisterLevel( MovieClip mc, string tileName ) {
		MovieClip mcTileBg = mc.getChildByName( tileName ) as MovieClip;
		mcTileBg.addFrameScript( mcTileBg.getFrameLabel( "Up" ), Stop );

		// Caching button Star MCs
		MovieClip mcStar = mc.getChildByName( tileName ).getChildByName( "Star1" ) as MovieClip;
		// Stars and text are mouse-transparent so every press targets the tile clip, whose
		// userData holds the model.
		mcStar.gotoAndStop( 1 );
		mcStar.mouseEnabled = false;
		mcStar.mouseChildrenEnabled = false;
		mcStar.addFrameScript( mcStar.getFrameLabel( "gold" ), Stop );
		mcStar.addFrameScript( mcStar.getFrameLabel( "sound" ), StarPopSound );

		mcStar = mc.getChildByName( tileName ).getChildByName( "Star2" ) as MovieClip;
		mcStar.gotoAndStop( 1 );
		mcStar.mouseEnabled = false;
		mcStar.mouseChildrenEnabled = false;
		mcStar.addFrameScript( mcStar.getFrameLabel( "gold" ), Stop );
		mcStar.addFrameScript( mcStar.getFrameLabel( "sound" ), StarPopSound );

		mcStar = mc.getChildByName( tileName ).getChildByName( "Star3" ) as MovieClip;
		mcStar.gotoAndStop( 1 );
		mcStar.mouseEnabled = false;
		mcStar.mouseChildrenEnabled = false;
		mcStar.addFrameScript( mcStar.getFrameLabel( "gold" ), Stop );
		mcStar.addFrameScript( mcStar.getFrameLabel( "sound" ), StarPopSound );

		// The unlock animation rests on frame 1 until SetupLevel plays it from frame 2.
		MovieClip mcUnlockAnim = mc.getChildByName( tileName ).getChildByName( "UnlockAnim" ) as MovieClip;
		mcUnlockAnim.addFrameScript( mcUnlockAnim.getFrameLabel( "stop" ), Stop );
		mcUnlockAnim.addFrameScript( mcUnlockAnim.getFrameLabel( "UnlockSound" ), UnlockSound );
		mcUnlockAnim.gotoAndStop( 1 );

		MovieClip mcLevelText = mc.getChildByName( tileName ).getChildByName( "LevelText" ) as MovieClip;
		// LevelText is optional; tiles without it get no label.
		if( mcLevelText != null ) {
			mcLevelText.mouseEnabled = false;
			mcLevelText.mouseChildrenEnabled = false;
		}

		MovieClip mcTile = mc.getChildByName( tileName ) as MovieClip;
		mcTile.addEventListener( MouseEvent.MOUSE_DOWN, OnLevelDown );
		mcTile.addEventListener( MouseEvent.MOUSE_LEAVE, OnLevelUp );
		mcTile.addEventListener( MouseEvent.MOUSE_UP, OnLevelUp );
		mcTile.addEventListener( MouseEvent.CLICK, OnLevelSelect );
		mcTile.mouseChildrenEnabled = false;
	}

	/// <summary>
	/// Removes the four mouse listeners RegisterLevel added to the tile.
	/// </summary>
	void UnRegisterLevel( MovieClip mc, string tileName ) {
		MovieClip mcTile = mc.getChildByName( tileName ) as MovieClip;
		mcTile.removeEventListener( MouseEvent.MOUSE_DOWN, OnLevelDown );
		mcTile.removeEventListener( MouseEvent.MOUSE_LEAVE, OnLevelUp );
		mcTile.removeEventListener( MouseEvent.MOUSE_UP, OnLevelUp );
		mcTile.removeEventListener( MouseEvent.CLICK, OnLevelSelect );
	}

	private void StarPopSound( CEvent evt ) {
		TryPlayNewStarSound();
	}

	/// <summary>
	/// Several stars can reach their "sound" label in the same frame. The flag lets only the first
	/// one play until a new showing or page change resets it.
	/// </summary>
	private void TryPlayNewStarSound() {
		if( PlayedStarPopSound ) {
			return;
		}
		PlayedStarPopSound = true;
		SwfCameraManager.Instance.PlaySound( "Selector_StarPop" );
	}

	/// <summary>
	/// Copies one LevelButton onto one tile clip. Each star shows empty when not earned, plays
	/// "new" when earned but unseen, and stands gold when earned and seen. Bonus tiles skip the
	/// "new" animation for stars 2 and 3.
	/// </summary>
	private void SetupLevel(MovieClip mc, LevelButton lb, string tileName) {
		MovieClip mcStar1 = mc.getChildByName( tileName ).getChildByName( "Star1" ) as MovieClip;
		if( lb.Star1 == 0 ) {
			mcStar1.gotoAndStop( "empty" );
		} else if( ( lb.Star1 == 1 ) && ( lb.Star1View == 0 ) ) {
			mcStar1.gotoAndPlay( "new" );
		} else if( ( lb.Star1 == 1 ) && ( lb.Star1View == 1 ) ) {
			mcStar1.gotoAndStop( "gold" );
		}

		// For a bonus tile with Star2 = 1 and Star2View = 0 none of these branches runs, so the
		// star keeps its current frame.
		MovieClip mcStar2 = mc.getChildByName( tileName ).getChildByName( "Star2" ) as MovieClip;
		if( lb.Star2 == 0 ) {
			mcStar2.gotoAndStop( "empty" );
		} else if( ( lb.Star2 == 1 ) && ( lb.Star2View == 0 )&&(!lb.IsBonus) ) {
			mcStar2.gotoAndPlay( "new" );
		} else if( ( lb.Star2 == 1 ) && ( lb.Star2View == 1 ) ) {
			mcStar2.gotoAndStop( "gold" );
		}

		MovieClip mcStar3 = mc.getChildByName( tileName ).getChildByName( "Star3" ) as MovieClip;
		if( lb.Star3 == 0 ) {
			mcStar3.gotoAndStop( "empty" );
		} else if( ( lb.Star3 == 1 ) && ( lb.Star3View == 0 )&&(!lb.IsBonus) ) {
			mcStar3.gotoAndPlay( "new" );
		} else if( ( lb.Star3 == 1 ) && ( lb.Star3View == 1 ) ) {
			mcStar3.gotoAndStop( "gold" );
		}

		// The label goes into the "txt" text field inside LevelText, when the tile has one.
		MovieClip mcLevelText = mc.getChildByName( tileName ).getChildByName( "LevelText" ) as MovieClip;
		if( mcLevelText != null ) {
			TextField mcLevelTextLabel = mcLevelText.getChildByName( "txt" ) as TextField;
			mcLevelTextLabel.text = lb.Label;
		}

		MovieClip mcTile = mc.getChildByName( tileName ) as MovieClip;
		// The mouse handlers read this model back to know the level, lock state and press state.
		mcTile.userData = lb;

		// A newly unlocked tile plays its "Unlocked" frame and the unlock animation from frame 2,
		// and star 1 is held on frame 1.
		if( lb.Unlocking == true ) {
			mcTile.gotoAndPlay( "Unlocked" );

			MovieClip mcUnlock = mcTile.getChildByName( "UnlockAnim" ) as MovieClip;
			mcUnlock.gotoAndPlay(2);

			MovieClip mcUnlockStar1 = mcTile.getChildByName( "Star1" ) as MovieClip;
			mcUnlockStar1.gotoAndStop(1);
		}
		else {
			// Otherwise the tile rests on "Up" or "LockedUp"; bonus tiles also start the flare
			// inside their "bg" child.
			string sTag = "Up";
			if( lb.ButtonLocked == true ) {
				sTag = "Locked" + sTag;
			}
			mcTile.gotoAndStop( sTag );
			if(lb.IsBonus) {
			MovieClip mcBg = mcTile.getChildByName("bg") as MovieClip;
			MovieClip mcFlare = mcBg.getChildByName("flare") as MovieClip;
			mcFlare.playAll();
			}
			
		}
	}


	/// <summary>
	/// Pushes one page of models onto one page clip: the twelve regular tiles take lbs[0..11] and
	/// the three bonus tiles take lbs[12..14]. The VIDEO child is visible only on page 0.
	/// </summary>
	void ApplyData( MovieClip mc, LevelButton[] lbs ) {
		mc.getChildByName( "VIDEO" ).visible = ( CurrentPage == 0 );
		// Update star progression and levels unlocked
		for( int LevelID = 0; LevelID < 12; LevelID++ ) {
			string sTiles = "Level";

			if( LevelID < 10 ) {
				sTiles += "0";
			}
			sTiles += LevelID.ToString();

			SetupLevel( mc, lbs[LevelID], sTiles );
		}

		for( int LevelID = 0; LevelID < 3; LevelID++ ) {
			string sTiles = "BLevel";

			if( LevelID < 10 ) {
				sTiles += "0";
			}
			sTiles += LevelID.ToString();

			SetupLevel( mc, lbs[LevelID + 12], sTiles );
		}
	}


	/// <summary>
	/// Fills DestButtons for page pageID from PlayerPrefs. It also writes PlayerPrefs: the Played
	/// flag and the S*_Viewed flags are set here, so unlock and new-star animations play only on
	/// the first display after they are earned.
	/// </summary>
	private void UpdatePage( int pageID, ref LevelButton[] DestButtons ) {
		// Stored keys are zero-based: page 1 reads Level12_ to Level23_. The displayed LevelID is
		// one higher because pp is incremented before use, giving 13 to 24.
		int pp = pageID * 12;
		int bb = pageID * 3;
		// Kept as the base for the stored keys of the levels that gate the bonus tiles.
		int pp_orig = pp;

		for( int ii = 0; ii < 12; ii++ ) {
			string iL = pp.ToString();
			string sKey = "Level" + iL + "_";
			pp++;
			int lStatus = PlayerPrefs.GetInt( sKey + "Status", 0 );
			int lStar1 = PlayerPrefs.GetInt( sKey + "S1", 0 );
			int lStar2 = PlayerPrefs.GetInt( sKey + "S2", 0 );
			int lStar3 = PlayerPrefs.GetInt( sKey + "S3", 0 );

			bool bUnlocking = false;
			// A level counts as unlocked when its Status is above 0. The first time it is seen,
			// Played is stored so the unlock animation does not repeat.
			if( lStatus > 0 ) {
				int lPlayed = PlayerPrefs.GetInt( sKey + "Played", 0 );
				if( lPlayed == 0 ) {
					bUnlocking = true;
					PlayerPrefs.SetInt( sKey + "Played", 1 );
				}
			}

			int nS1_Viewed = 0;
			int nS2_Viewed = 0;
			int nS3_Viewed = 0;

			// The viewed flags are read before being set, so this display still sees 0 and
			// animates, while the next display sees 1 and shows gold.
			if( lStar1 == 1 ) {
				nS1_Viewed = PlayerPrefs.GetInt( sKey + "S1_Viewed", 0 );
			}
			if( lStar2 == 1 ) {
				nS2_Viewed = PlayerPrefs.GetInt( sKey + "S2_Viewed", 0 );
			}
			if( lStar3 == 1 ) {
				nS3_Viewed = PlayerPrefs.GetInt( sKey + "S3_Viewed", 0 );
			}

			// Update them
			if( ( lStar1 == 1 ) && ( nS1_Viewed == 0 ) ) {
				PlayerPrefs.SetInt( sKey + "S1_Viewed", 1 );
			}
			if( ( lStar2 == 1 ) && ( nS2_Viewed == 0 ) ) {
				PlayerPrefs.SetInt( sKey + "S2_Viewed", 1 );
			}
			if( ( lStar3 == 1 ) && ( nS3_Viewed == 0 ) ) {
				PlayerPrefs.SetInt( sKey + "S3_Viewed", 1 );
			}

			// Apply to display
			DestButtons[ii].ButtonLocked = true;

			// First Level is always unlocked!
			if( ( lStatus > 0 ) || ( pp == 1 ) ) {
				// A tile unlocks when its stored status is positive, or when pp is 1, which
				// happens only for the first tile of page 0; so level 1 is always playable.
				DestButtons[ii].ButtonLocked = false;
			}


			DestButtons[ii].ButtonState = 0;
			DestButtons[ii].IsBonus = false;
			// Levels above 60 (page 5, the extension chapter) are labelled from 1 again: LevelID
			// 61 shows "1" and 72 shows "12".
			if(pp > 60) {
				DestButtons[ii].Label = ( pp - 60).ToString();
			}	
			else {
				DestButtons[ii].Label = ( pp ).ToString();
			}
			DestButtons[ii].Star1 = lStar1;
			DestButtons[ii].Star2 = lStar2;
			DestButtons[ii].Star3 = lStar3;
			DestButtons[ii].Star1View = nS1_Viewed;
			DestButtons[ii].Star2View = nS2_Viewed;
			DestButtons[ii].Star3View = nS3_Viewed;
			DestButtons[ii].Unlocking = bUnlocking;
			DestButtons[ii].TileID = ii;
			DestButtons[ii].LevelID = pp;
		}

		// Bonus slots use keys like "Level0B_" with index pageID*3 + ii. Only S1 is stored for
		// them, and it is copied to all three stars.
		pp_orig--;
		for( int ii = 0; ii < 3; ii++ ) {
			string iL = bb.ToString();
			iL += "B";
			string sKey = "Level" + iL + "_";
			bb++;
			int lStatus = PlayerPrefs.GetInt( sKey + "Status", 0 );
			int lStar1 = PlayerPrefs.GetInt( sKey + "S1", 0 );
			int lStar2 = lStar1;
			int lStar3 = lStar1;

			int ndxButton = 12 + ii;
			
			bool bUnlocking = false;
			if( lStatus > 0 ) {
				int lPlayed = PlayerPrefs.GetInt( sKey + "Played", 0 );
				if( lPlayed == 0 ) {
					bUnlocking = true;
					PlayerPrefs.SetInt( sKey + "Played", 1 );
				}
			}

			int nS1_Viewed = 0;

			if( lStar1 == 1 ) {
				nS1_Viewed = PlayerPrefs.GetInt( sKey + "S1_Viewed", 0 );
			}
			// Update them
			if( ( lStar1 == 1 ) && ( nS1_Viewed == 0 ) ) {
				PlayerPrefs.SetInt( sKey + "S1_Viewed", 1 );
			}

			// Apply to display
			pp_orig += 4;
			// Each bonus tile is gated by a regular level four further on, starting from pageID*12
			// - 1. On page 0 the three bonus tiles check Level3_, Level7_ and Level11_. The status
			// must be above 1, not just unlocked.
			string sB = "Level" + (pp_orig).ToString() + "_";
			int bStatus = PlayerPrefs.GetInt(sB + "Status");
			
			if((bStatus > 1)) {
				DestButtons[ndxButton].ButtonLocked = false;
			}
			else {
				DestButtons[ndxButton].ButtonLocked = true;
			}
			
			DestButtons[ndxButton].ButtonState = 0;
			DestButtons[ndxButton].IsBonus = true;
			// bb is already incremented here, so page 0 shows "B1", "B2" and "B3", and LevelID
			// matches the number in the label.
			DestButtons[ndxButton].Label = "B" + (bb).ToString();
			DestButtons[ndxButton].Star1 = lStar1;
			DestButtons[ndxButton].Star2 = lStar2;
			DestButtons[ndxButton].Star3 = lStar3;
			DestButtons[ndxButton].Star1View = nS1_Viewed;
			DestButtons[ndxButton].Unlocking = bUnlocking;
			DestButtons[ndxButton].TileID = ndxButton;
			DestButtons[ndxButton].LevelID = bb;
		}
	}

	private void UnlockSound( CEvent evt ) {
		SwfCameraManager.Instance.PlaySound( "Selector_NormalUnlock" );
	}

	// OrphanFX anim
	int OrphanFXState = 0;
	/// <summary>
	/// OrphanFXState: 1 while the intro plays, 2 while Update flies the clip to the people icon, 3
	/// while the absorb plays, 4 once finished. The steps are frame scripts set in Start.
	/// </summary>
	private float ClipMetaOrphanFXTime;
	private void OrphanFXStep1( CEvent evt ) {
		ClipMetaOrphanFX.gotoAndStop( 3 );
		OrphanFXState = 2;
		ClipMetaOrphanFXTime = 0f;
	}

	private void OrphanFXStep2( CEvent evt ) {
		ClipMetaOrphanFX.gotoAndStop( 1 );
		OrphanFXState = 4;
		// Starts the per-frame bar animation in Update and restarts its interpolation from 0.
		updatingProgressBar = true;
		tParam = 0;

		_ClipMetaProgressBarPeopleFx.gotoAndPlay( 2 );

		// Taken off the stage so the next run re-adds it; OnOpenMeta checks its parent before
		// adding.
		ClipMetaOrphanFX.parent.removeChild( ClipMetaOrphanFX );
	}

	// RepairFX anim
	int RepairFXState = 0;
	/// <summary>
	/// Same states as the orphan FX, but the target is the happiness icon and the run is started by
	/// OnRepair.
	/// </summary>
	private float ClipMetaRepairFXTime;
	private void RepairFXStep1( CEvent evt ) {
		ClipMetaRepairFX.gotoAndStop( 3 );
		RepairFXState = 2;
		ClipMetaRepairFXTime = 0f;
	}
	private void RepairFXStep2( CEvent evt ) {
		ClipMetaRepairFX.gotoAndStop( 1 );
		RepairFXState = 4;
		updatingProgressBar = true;
		tParam = 0;

		_ClipMetaProgressBarHappyFx.gotoAndPlay( 2 );

		ClipMetaRepairFX.parent.removeChild( ClipMetaRepairFX );
		
	}

	/// <summary>
	/// Drag state: the finger x and L3 x at press time, plus the last finger x sample used to move
	/// the clouds step by step.
	/// </summary>
	public bool IsScrollingMap = false;
	private float MapFingerX_Down;
	private float MapPositionL3X_Down = 0f;
	private float MapCloudX_Down = 0f;
	/// <summary>
	/// Ignored while the tiles are open. Only the first down of a drag records the start values, so
	/// the drag origin stays fixed until release.
	/// </summary>
	private void OnMapDown( CEvent evt ) {
		if( IsLevelsOpened ) {
			return;
		}

		if( !IsScrollingMap ) {
			IsScrollingMap = true;
			MapFingerX_Down = Input.mousePosition.x;
			MapCloudX_Down = Input.mousePosition.x;
			MapPositionL3X_Down = ClipLevelSelectorMapL3.x;
		}
	}

	private void OnMapOut( CEvent evt ) {
		IsScrollingMap = false;
	}

	/// <summary>
	/// Shared frame-script handler that stops whichever clip reached the label.
	/// </summary>
	private void Stop(CEvent evt) {
		MovieClip mc = (MovieClip)evt.target;
		mc.stop();
	}

	/// <summary>
	/// Records which tile is being pressed and since when; release and selection reset these.
	/// </summary>
	private float PressTime = 0.0f;
	private bool PressLvlBonus = false;
	private int PressLvlID = -1;
	private void OnLevelDown( CEvent evt ) {
		if( LoadingProgressScript.IsLoading ) {
			return;
		}

		MovieClip mc = (MovieClip)evt.target;
		LevelButton lb = mc.userData as LevelButton;
		if( lb == null ) {
			return;
		}

		// The press time restarts only when a different level is pressed.
		if( PressLvlID != lb.LevelID ) {
			PressTime = Time.time;
			PressLvlID = lb.LevelID;
			PressLvlBonus = lb.IsBonus;
		}

		// Switches to "Down" or "LockedDown" and marks the model pressed, so locked tiles still
		// react to touch.
		if( lb.ButtonState == 0 ) {
			string sTag = "Down";
			if( lb.ButtonLocked == true ) {
				sTag = "Locked" + sTag;
			}
			mc.gotoAndStop( sTag );
			lb.ButtonState = 1;
		}
	}

	/// <summary>
	/// Swipe tracking for the tile pages in Update. MoveDelta is the horizontal finger travel since
	/// the press, and OnLevelSelect uses it to reject clicks that were really drags.
	/// </summary>
	private bool IsMouseDown = false;
	private float MoveDelta;
	private Vector3 MouseDownPos = Vector3.zero;

	private void OnLevelUp( CEvent evt ) {
		PressTime = -1.0f;
		PressLvlID = -1;

		MovieClip mc = (MovieClip)evt.target;
		LevelButton lb = mc.userData as LevelButton;
		if( lb == null ) {
			return;
		}

		if( lb.ButtonState == 1 ) {
			string sTag = "Up";
			if( lb.ButtonLocked == true ) {
				sTag = "Locked" + sTag;
			}
			mc.gotoAndStop( sTag );
			lb.ButtonState = 0;
		}
	}

	/// <summary>
	/// Set when the first intro repair succeeds; Update closes the repair popup 2 seconds later. -1
	/// means no close is pending.
	/// </summary>
	private float EndIntroLockTime = -1.0f;

	/// <summary>
	/// Opens the meta screen. A click from the map is dropped when the finger moved more than 30
	/// pixels since the map press, so a swipe does not open it; a null event (JumpToMeta) skips
	/// that test.
	/// </summary>
	private void OnOpenMeta( CEvent evt ) {
		if( IsMetaOpened ) {
			return;
		}

		if( mStage == null ) {
			return;
		}

		if( evt != null ) {
			if( Mathf.Abs( Input.mousePosition.x - MapFingerX_Down ) > 30 ) {
				return; // we probably did a swipe
			}
		}

		// The cross-promo camera stays off while the meta screen is open; OnHideMeta turns it back
		// on.
		GameObject camObj = GameObject.Find( "CrossPromoCam" );
		Camera crossPromoCam = camObj.GetComponent<Camera>();
		crossPromoCam.enabled = false;

		ClipCoinsCounter.visible = true;

		// The bar first shows the count from the last visit, then UpdateMetaProgress moves it
		// toward the current PeopleSaved. If the gap is 2 units or more, Update keeps animating
		// it.
		int PreviousPeopleSaved = PlayerPrefs.GetInt("PreviousPeopleSaved",0);
		this.InitProgressBar(PreviousPeopleSaved);
		int PeopleSaved = PlayerPrefs.GetInt("PeopleSaved");
		this.UpdateMetaProgress();

		mStage.addChild( ClipMeta );
		mStage.addChild( ClipMetaProgressBar );
		ClipLevelSelectorMap.visible = false;
		IsMetaOpened = true;

		SwfCameraManager.Instance.PlaySound( "ClickFront" );

		UpdateAllBuildingStates();

		GoogleUniversalAnalytics.Instance.sendAppScreenHit( "Meta" );

		// The orphan FX plays only when the people count grew since the last visit. Storing
		// PeopleSaved below makes that growth show once.
		if( PeopleSaved > PreviousPeopleSaved ) {
			if( ClipMetaOrphanFX.parent != mStage ) {
				mStage.addChild( ClipMetaOrphanFX );
			}
			OrphanFXState = 1;
			ClipMetaOrphanFX.visible = true;
			ClipMetaOrphanFX.gotoAndStop( 2 );
			MovieClip mcFX = ClipMetaOrphanFX.getChildByName( "head" ) as MovieClip;
			mcFX.gotoAndPlay( 1 );
			mcFX = ClipMetaOrphanFX.getChildAt( 0 ) as MovieClip;
			mcFX.gotoAndPlay( 1 );
			mcFX.playAll();
			MovieClipUtils.SetPosition( ClipMetaOrphanFX, SpriteAlignment.Center );
		}

		PlayerPrefs.SetInt("PreviousPeopleSaved", PeopleSaved);
		SwfCameraManager.MainScreen.UpdateVisibility( false );
	}

	/// <summary>
	/// Sets every building to its repair step and then refreshes every notification badge.
	/// </summary>
	private void UpdateAllBuildingStates() {
		UpdateBuildingStates( "Dorm1" );
		UpdateBuildingStates( "Dorm2" );
		UpdateBuildingStates( "Dorm3" );
		UpdateBuildingStates( "Dorm4" );
		UpdateBuildingStates( "Auditorium" );
		UpdateBuildingStates( "Yard" );
		UpdateBuildingStates( "School" );
		UpdateBuildingStates( "Church" );
		UpdateBuildingStates( "Nursery" );
		UpdateBuildingStates( "Kitchen" );
		UpdateBuildingStates( "YellowSchoolBus" );
		UpdateBuildingStates( "YukiHouse" );
		UpdateAllBuildingNotification();
	}

	private void UpdateAllBuildingNotification() {
		UpdateBuildingNotification( "Dorm1" );
		UpdateBuildingNotification( "Dorm2" );
		UpdateBuildingNotification( "Dorm3" );
		UpdateBuildingNotification( "Dorm4" );
		UpdateBuildingNotification( "Auditorium" );
		UpdateBuildingNotification( "Yard" );
		UpdateBuildingNotification( "School" );
		UpdateBuildingNotification( "Church" );
		UpdateBuildingNotification( "Nursery" );
		UpdateBuildingNotification( "Kitchen" );
		UpdateBuildingNotification( "YellowSchoolBus" );
		UpdateBuildingNotification( "YukiHouse" );

	}

	/// <summary>
	/// Shows the art frame for the stored repair count: 0 repairs gives "Step1" and 2 repairs give
	/// "Step3". It then fills FX placeholders on that frame's first child and plays the children.
	/// </summary>
	private void UpdateBuildingStates( string buildingID ) {
		if( !BuildingDict.ContainsKey( buildingID ) ) {
			return;
		}

		MovieClip mc = BuildingDict[buildingID];
		if( mc == null ) {
			return;
		}
		MetaBalance.Building building;
		int level = 0;
		string labelname = "";
		building = _MetaBalance.GetBuilding( buildingID );
		level = PlayerPrefs.GetInt( "Repairs_" + building.BuildingID, 0 );
		// The step label is one above the repair count because frame labels start at Step1.
		labelname = "Step" + ( level + 1 ).ToString();

		mc.gotoAndStop( labelname );
		TryAddingFX( mc.getChildAt( 0 ) as MovieClip );
		RecursivePlay( mc );
	}

	private void UpdateBuildingNotification( string buildingID ) {
		if( !BuildingDict.ContainsKey( buildingID ) ) {
			return;
		}

		MovieClip mc = BuildingDict[buildingID];
		if( mc == null ) {
			return;
		}

		MetaBalance.Building building;
		int level = 0;

		building = _MetaBalance.GetBuilding( buildingID );
		level = PlayerPrefs.GetInt( "Repairs_" + building.BuildingID, 0 );

		MovieClip mcNotification = mc.getChildByName( "Notification" ) as MovieClip;
		mcNotification.stop();

		int coins = PlayerPrefs.GetInt( "CoinRemaining" );
		// The badge shows only when a repair is both affordable and still possible. For example,
		// cost 10, 12 coins and 1 of 3 repairs done shows it; 3 of 3 hides it.
		if( ( coins >= building.UpgradeCost ) && ( level < building.NbOfUpgrades ) ) {
			mcNotification.visible = true;
		} else {
			mcNotification.visible = false;
		}
	}

	/// <summary>
	/// Calls playAll on each direct MovieClip child; other child types are skipped.
	/// </summary>
	private void RecursivePlay( MovieClip mc ) {
		for( int ii = 0; ii < mc.numChildren; ii++ ) {
			MovieClip TargetNode = mc.getChildAt( ii ) as MovieClip;
			if( TargetNode != null ) {
				TargetNode.playAll();
			}
		}
	}

	/// <summary>
	/// Closes the meta screen and returns to the map, resetting the idle timer so the arrow
	/// countdown starts again.
	/// </summary>
	private void OnHideMeta( CEvent evt ) {
		if( !IsMetaOpened ) {
			return;
		}

		if( mStage == null ) {
			return;
		}

		IdleTimer = Time.time;

		// After the intro, FTUE replays the Chapter 1 arrow to point to the first levels.
		if(FTUE) {
			MovieClip mcChapter1Button = ClipLevelSelectorMapL3.getChildByName("Chapter1") as MovieClip;
			mcChapter1Button.getChildByName("arrow").visible = true;
			(mcChapter1Button.getChildByName("arrow") as MovieClip).gotoAndPlay(1);
		}

		GameObject camObj = GameObject.Find( "CrossPromoCam" );
		Camera crossPromoCam = camObj.GetComponent<Camera>();
		crossPromoCam.enabled = true;
		ClipCoinsCounter.visible = false;
		SwfCameraManager.MainScreen.UpdateVisibility( true );
		SwfCameraManager.Instance.PlaySound( "ClickBack" );
		ClipLevelSelectorMap.visible = true;
		// Both FX clips are killed too, since either may still be in flight toward the bar.
		MovieClipUtils.Kill( ClipMeta );
		MovieClipUtils.Kill( ClipMetaProgressBar );
		IsMetaOpened = false;

		// These two can't be alive
		MovieClipUtils.Kill( ClipMetaRepairFX );
		MovieClipUtils.Kill( ClipMetaOrphanFX );

		GoogleUniversalAnalytics.Instance.sendAppScreenHit( "Meta_Hide" );
	}

	private void RegisterRepairPopupFX() {

	}

	/// <summary>
	/// Fills the repair popup for CurrentBuilding. The preview goes to the frame named by the
	/// building id, and its first child goes to the current step. The popup then shows cost,
	/// happiness reward and progress; with 1 of 3 repairs it shows Step2 and "1 / 3".
	/// </summary>
	private void UpdateRepairPopupInfo() {
		if( CurrentBuilding != null ) {
			MovieClip mcInfos = ClipMetaRepair.getChildByName( "infos" ) as MovieClip;
			MovieClip mcPreview = mcInfos.getChildByName( "preview" ) as MovieClip;
			MovieClip mcBuilding;
			mcPreview.gotoAndStop( CurrentBuilding.BuildingID );
			int curStep = PlayerPrefs.GetInt( "Repairs_" + CurrentBuilding.BuildingID );
			mcBuilding = mcPreview.getChildAt(0) as MovieClip;
			string labelname = "Step" + (curStep + 1).ToString();
			mcBuilding.gotoAndStop( labelname );

			// The preview art gets its own FX and animations, but its notification badge is hidden
			// and stopped.
			TryAddingFX( mcBuilding.getChildAt(0) as MovieClip );
			RecursivePlay( mcBuilding );

			MovieClip mcNotification = mcBuilding.getChildByName( "Notification" ) as MovieClip;
			mcNotification.stop();
			mcNotification.visible = false;

			TextField mcCoins = ( ( ClipMetaRepair.getChildByName( "RepairBtn" ) as MovieClip ).getChildByName( "PlacesCost" ) as TextField );
			mcCoins.text = CurrentBuilding.UpgradeCost.ToString();

			TextField mcHappiness = ( mcInfos.getChildByName( "AddedHappiness" ) as TextField );
			mcHappiness.text = CurrentBuilding.HappyReward.ToString();

			TextField mcProgress = ( mcInfos.getChildByName( "Progression" ) as TextField );
			mcProgress.text = curStep.ToString() + " / " + CurrentBuilding.NbOfUpgrades.ToString();

		}
	}

	/// <summary>
	/// Performs one repair when fewer than NbOfUpgrades are done and the coins cover UpgradeCost.
	/// It deducts the cost, adds one repair and the happy reward, starts the FX and refreshes the
	/// UI. When either check fails nothing happens beyond the press tracking.
	/// </summary>
	private void OnRepair( CEvent evt ) {
		if( LoadingProgressScript.IsLoading ) {
			return;
		}

		if( mStage == null ) {
			return;
		}

		IsRepairDown = true;
		RepairPressTime = Time.time;

		int curLevel = PlayerPrefs.GetInt( "Repairs_" + CurrentBuilding.BuildingID );
		int curCoin = PlayerPrefs.GetInt( "CoinRemaining" );
		int curHappy = PlayerPrefs.GetInt( "HappyPoint" );

		if( ( curLevel < CurrentBuilding.NbOfUpgrades ) && ( curCoin >= CurrentBuilding.UpgradeCost ) ) {
			
			if( ClipMetaRepairFX.parent != mStage ) {
				mStage.addChild( ClipMetaRepairFX );
			}

			RepairFXState = 1;
			ClipMetaRepairFX.visible = true;
			ClipMetaRepairFX.gotoAndStop( 2 );
			( ClipMetaRepairFX.getChildAt( 0 ) as MovieClip ).playAll();
			// The FX starts at the button's global position, divided by SCALE_Y to convert to
			// stage units.
			Vector2 worldPos = ClipMetaRepairBtn.localToGlobal( Vector2.zero );
			ClipMetaRepairFX.x = worldPos.x / MovieClipUtils.SCALE_Y;
			ClipMetaRepairFX.y = worldPos.y / MovieClipUtils.SCALE_Y;

			curLevel++;
			curCoin -= CurrentBuilding.UpgradeCost;
			PlayerPrefs.SetInt( "Repairs_" + CurrentBuilding.BuildingID, curLevel );
			PlayerPrefs.SetInt( "CoinRemaining", curCoin );
			curHappy += CurrentBuilding.HappyReward;
			PlayerPrefs.SetInt( "HappyPoint", curHappy );

			//Google Analytics
			int CSTotal = PlayerPrefs.GetInt( "CoinSpentTotal", 0 );
			CSTotal += CurrentBuilding.UpgradeCost;
			PlayerPrefs.SetInt( "CoinSpentTotal", CSTotal );

			// An analytics event is sent each time total spending reaches the next multiple of 18.
			// The tracker starts at 1, so a total of 20 sends "18" and the next threshold is 36.
			// At most one threshold is passed per repair.
			int CSTrack = PlayerPrefs.GetInt( "CoinSpentTracker", 1 );
			if( ( CSTrack * 18 ) <= CSTotal ) {
				GoogleUniversalAnalytics.Instance.sendEventHit( "Gameplay_StarUsed", ( CSTrack * 18 ).ToString() );
				CSTrack++;
				PlayerPrefs.SetInt( "CoinSpentTracker", CSTrack );
			}

			UpdateCoins();
			UpdateRepairPopupInfo();

			SwfCameraManager.Instance.PlaySound( "Meta_RepairNormal" );
			// Refreshes the button frame for the new balance, for example to "LockedUp" when coins
			// run out.
			OnButtonUp( evt );

			// The first repair during the intro ends it: the level type becomes Standard, the map
			// auto-scroll is set up, FTUE hints turn on, and the popup is scheduled to close in 2
			// seconds.
			if( ( Game.currentLevelType == Game.LevelType.Intro ) && ( curLevel >= 1 ) ) {
				EndIntroLockTime = Time.time;
				Game.currentLevelType = Game.LevelType.Standard;
				StartMapMovement();
				FTUE = true;
			}

			this.UpdateBuildingStates( CurrentBuilding.BuildingID );
			this.UpdateAllBuildingNotification();
		}
	}

	/// <summary>
	/// Closes the promo and then the tiles, since the promo only opens over the extension chapter
	/// tiles.
	/// </summary>
	private void OnHidePromo( CEvent evt ) {
		if( !IsPromoPopupOpened ) {
			return;
		}

		if( mStage == null ) {
			return;
		}
		IdleTimer = Time.time;

		SwfCameraManager.Instance.PlaySound( "ClickBack" );
		ClipPromoPopup.gotoAndStop( 1 );
		mStage.removeChild( ClipPromoPopup );
		IsPromoPopupOpened = false;

		// The analytics event for not downloading is sent only if the download button was never
		// used.
		if( PlayerPrefs.GetInt( "TriedDownloadingRnG", 0 ) == 0 ) {
			GoogleUniversalAnalytics.Instance.sendEventHit( "CrossPromo", "RNG_Dont_Download" );
			GoogleUniversalAnalytics.Instance.sendAppScreenHit( "CrossPromo_Hide" );
		}

		OnHideTiles( evt );
	}

	private void OnDownloadPromo( CEvent evt ) {
		if( LoadingProgressScript.IsLoading ) {
			return;
		}

		string markUrl = "http://play.google.com/store/apps/details?id=com.garrarel.RunAndGun";
		GoogleUniversalAnalytics.Instance.sendEventHit( "CrossPromo", "RNG_Download" );
		GoogleUniversalAnalytics.Instance.sendAppScreenHit( "CrossPromo_Download_RnG" );

		// Stored before opening the store page, so the close that follows does not send the event
		// for not downloading.
		PlayerPrefs.SetInt( "TriedDownloadingRnG", 1 );

		Application.OpenURL( markUrl );

		OnHidePromo( null );
	}

	private bool FTUE = false;
	/// <summary>
	/// During the intro the popup cannot close until Dorm1 has been repaired at least once; closing
	/// also cancels any pending automatic close.
	/// </summary>
	private void OnHideRepair( CEvent evt ) {
		if( !IsRepairPopupOpened ) {
			return;
		}
		
		GoogleUniversalAnalytics.Instance.sendAppScreenHit( "Meta_HideRepair" );
		if( Game.currentLevelType == Game.LevelType.Intro ) {
			int Rep = PlayerPrefs.GetInt("Repairs_Dorm1");
			if(Rep < 1) {
				return;
			}

			EndIntroLockTime = -1.0f;
		}
		SwfCameraManager.Instance.PlaySound( "ClickBack" );
		ClipMetaRepair.visible = false;
		IsRepairPopupOpened = false;
	}

	/// <summary>
	/// Shows the promo only when CrossPromo.CheckRnG returns false. It replays the unlock animation
	/// on all four sample tiles with their stars stopped.
	/// </summary>
	private void OnShowPromo() {
		if( LoadingProgressScript.IsLoading ) {
			return;
		}

		if( mStage == null ) {
			return;
		}

		bool bHasRnG = CrossPromo.CheckRnG();

		if( !bHasRnG ) {
			GoogleUniversalAnalytics.Instance.sendAppScreenHit( "Promo_RunnGun" );
			mStage.addChild( ClipPromoPopup );
			IsPromoPopupOpened = true;
			MovieClip mcPromoNoMouse = ClipPromoPopup.getChildByName( "infos" ) as MovieClip;

			MovieClip mcPromoDetailMc = mcPromoNoMouse.getChildByName( "PromoLvl1" ) as MovieClip;
			mcPromoDetailMc.gotoAndPlay("Unlocked");
			( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).gotoAndPlay( 1 );
			( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).playAll();
			( mcPromoDetailMc.getChildByName( "Star1" ) as MovieClip ).stopAll();
			( mcPromoDetailMc.getChildByName( "Star2" ) as MovieClip ).stopAll();
			( mcPromoDetailMc.getChildByName( "Star3" ) as MovieClip ).stopAll();

			mcPromoDetailMc = mcPromoNoMouse.getChildByName( "PromoLvl2" ) as MovieClip;
			mcPromoDetailMc.gotoAndPlay("Unlocked");
			( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).gotoAndPlay( 1 );
			( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).playAll();
			( mcPromoDetailMc.getChildByName( "Star1" ) as MovieClip ).stopAll();
			( mcPromoDetailMc.getChildByName( "Star2" ) as MovieClip ).stopAll();
			( mcPromoDetailMc.getChildByName( "Star3" ) as MovieClip ).stopAll();

			mcPromoDetailMc = mcPromoNoMouse.getChildByName( "PromoLvl3" ) as MovieClip;
			mcPromoDetailMc.gotoAndPlay("Unlocked");
			( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).gotoAndPlay( 1 );
			( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).playAll();
			( mcPromoDetailMc.getChildByName( "Star1" ) as MovieClip ).stopAll();
			( mcPromoDetailMc.getChildByName( "Star2" ) as MovieClip ).stopAll();
			( mcPromoDetailMc.getChildByName( "Star3" ) as MovieClip ).stopAll();

			mcPromoDetailMc = mcPromoNoMouse.getChildByName( "PromoLvl4" ) as MovieClip;
			mcPromoDetailMc.gotoAndPlay("Unlocked");
			( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).gotoAndPlay( 1 );
			( mcPromoDetailMc.getChildByName( "UnlockAnim" ) as MovieClip ).playAll();
			( mcPromoDetailMc.getChildByName( "Star1" ) as MovieClip ).stopAll();
			( mcPromoDetailMc.getChildByName( "Star2" ) as MovieClip ).stopAll();
			( mcPromoDetailMc.getChildByName( "Star3" ) as MovieClip ).stopAll();
		}
	}

	/// <summary>
	/// Opens the tile pages. Which chapter was clicked, the review prompt and the FTUE arrow are
	/// all handled before the swipe test below, so a swipe over a chapter button still does those.
	/// </summary>
	private void OnShowTiles( CEvent evt ) {
		if( IsLevelsOpened ) {
			return;
		}

		if( mStage == null ) {
			return;
		}
		if( evt != null ) {
			MovieClip opened = evt.target as MovieClip;
			IsExtensionChapter = opened.name == "Chapter2";
		}

		// The same review request, with French text when the system language is French and English
		// text otherwise.
		if(Application.systemLanguage == SystemLanguage.French) {
			EtceteraAndroid.askForReview( 2, 24, 24, "Notez cette app", "Voulez-vous prendre une minute pour noter cette app?", false );
		} else {
			EtceteraAndroid.askForReview( 2, 24, 24, "Rate this app", "Rate our game or get Nun-jutsued!", false );
		}

		// Opening Chapter 1 ends the FTUE hint and hides its arrow; opening Chapter 2 leaves the
		// hint on.
		if(FTUE) {
			if(!IsExtensionChapter) {
				MovieClip mcArrowChapter1Button = ClipLevelSelectorMapL3.getChildByName("Chapter1") as MovieClip;
				mcArrowChapter1Button.getChildByName("arrow").visible = false;
				FTUE = false;
			}
		}

		// A click from the map is dropped when the finger moved more than 30 pixels since the
		// press, as in OnOpenMeta.
		if( evt != null ) {
			if( Mathf.Abs( Input.mousePosition.x - MapFingerX_Down ) > 30 ) {
				return; // we probably did a swipe
			}
		}

		// Regular pages above 4 fall back to 0. The extension chapter is set to page 5 further
		// down.
		if( IsExtensionChapter ) {
			CurrentPage = 0;
		} else if( CurrentPage > 4) {
			CurrentPage = 0;
		}

		IsScrollingMap = false;

		GameObject camObj = GameObject.Find( "CrossPromoCam" );
		Camera crossPromoCam = camObj.GetComponent<Camera>();
		crossPromoCam.enabled = false;


		IsLevelsOpened = true;


		if( IsExtensionChapter ) {
			GoogleUniversalAnalytics.Instance.sendAppScreenHit( "Selector_RNG" );
		}

		// Hide selector buttons
		MovieClip mcChapter1Button = ClipLevelSelectorMapL3.getChildByName( "Chapter1" ) as MovieClip;
		MovieClip mcChapter2Button = ClipLevelSelectorMapL3.getChildByName( "Chapter2" ) as MovieClip;
		MovieClip mcMetaButton = ClipLevelSelectorMapL3.getChildByName( "Meta" ) as MovieClip;
		MovieClip mcSoonButton = ClipLevelSelectorMapL3.getChildByName( "soon" ) as MovieClip;
		mcChapter1Button.visible = false;
		mcChapter2Button.visible = false;
		mcMetaButton.visible = false;
		mcSoonButton.visible = false;

		if( !JumpToTiles && !JumpToMeta ) {
			SwfCameraManager.Instance.PlaySound( "ClickFront" );
		}

		if( IsExtensionChapter ) {
			// Change CurrentPage
			CurrentPage = 5;
		}

		// Page A always becomes current when the tiles open, and B is the spare for the first page
		// slide.
		UpdatePage( CurrentPage, ref LevelButtonsA );
		ApplyData( ClipLevelSelectorPageA, LevelButtonsA );
		CurrentTileList = ClipLevelSelectorPageA;
		PreviousTileList = ClipLevelSelectorPageB;

		mStage.addChild( ClipLevelSelectorPageA );

		// And display new levels
		mStage.addChild( ClipLevelSelectorPageListing );

		MovieClip mcOverlay = ClipLevelSelectorMap.getChildByName( "Overlay" ) as MovieClip;
		mcOverlay.visible = true;

		MovieClip mcPageList = ClipLevelSelectorPageListing.getChildByName( "PageList" ) as MovieClip;
		// The extension chapter shows frame 3 of the listing and hides the p1, p2, p4 and p5
		// markers, so only one marker remains.
		if( IsExtensionChapter ) {
			mcPageList.gotoAndStop(3);
		}

		MovieClip mcDisplay0 = mcPageList.getChildByName( "p1" ) as MovieClip;
		MovieClip mcDisplay1 = mcPageList.getChildByName( "p2" ) as MovieClip;
		MovieClip mcDisplay3 = mcPageList.getChildByName( "p4" ) as MovieClip;
		MovieClip mcDisplay4 = mcPageList.getChildByName( "p5" ) as MovieClip;

		mcDisplay0.visible = !IsExtensionChapter;
		mcDisplay1.visible = !IsExtensionChapter;
		mcDisplay3.visible = !IsExtensionChapter;
		mcDisplay4.visible = !IsExtensionChapter;

		if(IsExtensionChapter) {
			OnShowPromo();
		}

		SwfCameraManager.MainScreen.UpdateVisibility( false );
	}

	/// <summary>
	/// Closes the tile pages and brings the chapter and meta buttons back. It does nothing when the
	/// tiles are not open, so the many null-event calls are harmless.
	/// </summary>
	private void OnHideTiles( CEvent evt ) {
		if( !IsLevelsOpened ) {
			return;
		}

		if( mStage == null ) {
			return;
		}
		IdleTimer = Time.time;
		GameObject camObj = GameObject.Find( "CrossPromoCam" );
		Camera crossPromoCam = camObj.GetComponent<Camera>();
		crossPromoCam.enabled = true;

		SwfCameraManager.MainScreen.UpdateVisibility( true );

		// Show selector buttons
		MovieClip mcChapter1Button = ClipLevelSelectorMapL3.getChildByName( "Chapter1" ) as MovieClip;
		MovieClip mcMetaButton = ClipLevelSelectorMapL3.getChildByName( "Meta" ) as MovieClip;
		MovieClip mcSoonButton = ClipLevelSelectorMapL3.getChildByName( "soon" ) as MovieClip;
		mcChapter1Button.visible = true;
		mcMetaButton.visible = true;
		mcSoonButton.visible = true;
		MovieClip mcChapter2Button = ClipLevelSelectorMapL3.getChildByName( "Chapter2" ) as MovieClip;
		mcChapter2Button.visible = true;

		// The back sound is left out when the close comes from a jump request.
		if( !JumpToTiles && !JumpToMeta ) {
			SwfCameraManager.Instance.PlaySound( "ClickBack" );
		}
		IsLevelsOpened = false;

		// Both pages are removed, since after a slide either one may be on the stage.
		mStage.removeChild( ClipLevelSelectorPageA );
		mStage.removeChild( ClipLevelSelectorPageB );
		mStage.removeChild( ClipLevelSelectorPageListing );
		MovieClip mcOverlay = ClipLevelSelectorMap.getChildByName( "Overlay" ) as MovieClip;
		mcOverlay.visible = false;
	}

	/// Switch to previous page
	private void GotoPreviousPage() {
		// Swipe Move to the left
		GotoPage( 1 );
	}

	/// Switch to next page
	private void GotoNextPage() {
		// Swipe Move to the right
		GotoPage( 2 );
	}

	/// <summary>
	/// Sets the page that the next OnShowTiles opens; values of MAX_PAGES or more are ignored.
	/// </summary>
	public void ForcePage(int pageIdx) {
		if( pageIdx >= MAX_PAGES ) {
			return;
		}

		CurrentPage = pageIdx;
	}

	/// <summary>
	/// Side 1 goes to the previous page and side 2 to the next. The spare page is filled with the
	/// new data and becomes current, then placed 1.5 screen widths off screen on the side it comes
	/// from. Update slides both pages from there; with width 1000, going next starts the new page
	/// at x 1500 heading for 500.
	/// </summary>
	private void GotoPage( int side ) {
		if( !IsVisible || !IsLevelsOpened ) {
			return;
		}

		if( IsExtensionChapter ) {
			return;
		}

		if( side == 0 ) {
			return;
		}

		if( Transitioning != 0 ) {
			return;
		}

		if( mStage == null ) {
			return;
		}

		PlayedStarPopSound = false;

		// Paging stops at both ends: no previous page from 0 and no next page from MAX_PAGES - 1.
		if( side == 1 ) {
			if( CurrentPage == 0 ) {
				return;
			}
			CurrentPage--;
			Transitioning = 1;
			SwfCameraManager.Instance.PlaySound( "Swipe" );
			
		} else {
			if( CurrentPage >= ( MAX_PAGES - 1 ) ) {
				return;
			}
			CurrentPage++;
			Transitioning = -1;
			SwfCameraManager.Instance.PlaySound( "Swipe" );
		}

		PreviousTileList = CurrentTileList;
		// The roles swap every time, so the page that was shown stays on stage as PreviousTileList
		// until the slide ends.
		if( CurrentTileList == ClipLevelSelectorPageA ) {
			UpdatePage( CurrentPage, ref LevelButtonsB );
			mStage.addChild( ClipLevelSelectorPageB );
			ApplyData( ClipLevelSelectorPageB, LevelButtonsB );
			CurrentTileList = ClipLevelSelectorPageB;
		} else {
			UpdatePage( CurrentPage, ref LevelButtonsA );
			ApplyData( ClipLevelSelectorPageA, LevelButtonsA );
			mStage.addChild( ClipLevelSelectorPageA );
			CurrentTileList = ClipLevelSelectorPageA;
		}
		if( side == 1 ) {
			CurrentTileList.x = (int)( -MovieClipUtils.ScreenWidthScaled * 1.5f );
			CurrentTileList.y = (int)( MovieClipUtils.ScreenHeightScaled / 2f );
		} else if( side == 2 ) {
			CurrentTileList.x = (int)( MovieClipUtils.ScreenWidthScaled * 1.5f );
			CurrentTileList.y = (int)( MovieClipUtils.ScreenHeightScaled / 2f );
		}
	}

	/// <summary>
	/// Reads the slide side from the clicked clip's userData, which must hold a boxed int.
	/// </summary>
	private void OnChangePage( CEvent evt ) {
		if( LoadingProgressScript.IsLoading ) {
			return;
		}

		MovieClip mc = (MovieClip)evt.target;
		int side = (int)mc.userData;
		GotoPage( side );
	}

	/// <summary>
	/// Starts the chosen level. It refuses while loading, while an async load is still running,
	/// during a page slide, or when the finger moved more than 5% of the screen width (50 units at
	/// width 1000).
	/// </summary>
	private void OnLevelSelect( CEvent evt ) {
		if( LoadingProgressScript.IsLoading ) {
			return;
		}

		PressTime = -1.0f;
		PressLvlID = -1;

		if( LoadingProgressScript.ActiveLoader != null && !LoadingProgressScript.ActiveLoader.isDone ) {
			return;
		}

		float TransitionThreshold = MovieClipUtils.ScreenWidthScaled * 0.05f;
		if( ( Mathf.Abs( MoveDelta ) > TransitionThreshold ) || ( Transitioning != 0 ) ) {
			return;
		}

		SwfCameraManager.Instance.PlaySound( "ClickFront" );
		MovieClip mc = (MovieClip)evt.target;
		LevelButton lb = mc.userData as LevelButton;
		if( lb == null ) {
			return;
		}

		// Only a released, unlocked tile starts a level; a locked tile just plays its click sound.
		if( ( lb.ButtonState == 0 ) && ( lb.ButtonLocked == false ) ) {
			Game.currentLevel = lb.LevelID;


			// Regular level 1 starts the intro sequence instead of loading the level scene.
			if( lb.LevelID == 1 && lb.IsBonus == false ) {
				SwfCameraManager.Instance.StartIntro();
				return;
			}

			if( lb.IsBonus == false ) {
				PlayerPrefs.SetInt( "LastPlayed", lb.LevelID );
			}

			if( lb.IsBonus ) {
				Game.currentLevelType = Game.LevelType.Bonus;
			}
			if( lb.IsBonus == false ) {
				Game.currentLevelType = Game.LevelType.Standard;
			}

			string sTag = "Selected";
			mc.gotoAndStop( sTag );

			LevelStarter.LaunchSource = "Selector";
			// Only regular levels are stored as LastPlayed. The scene loads asynchronously, and
			// the loader is kept so later clicks wait until it finishes.
			LoadingProgressScript.ActiveLoader = Application.LoadLevelAsync( "LevelsForest" );
		}
	}

	/// <summary>
	/// Sets the bars without animation. Bar length is BarEndHook.y minus the people fill's y; fills
	/// get scaleY of -ratio * length, and icons and fx sit at ratio * length. For length 200 and 30
	/// of 100 people: scaleY -60, icon y 60.
	/// </summary>
	private void InitProgressBar(int peopleCount) {
		int happyPoints = PlayerPrefs.GetInt("HappyPoint");

		MovieClip BarEnd = _ClipMetaProgress.getChildByName( "BarEndHook" ) as MovieClip;
		float FullBarWidth = BarEnd.y - _ClipMetaProgressBarPeople.y;
		float peopleRatio = (float) peopleCount / (float) MetaBalance.TOTAL_PEOPLE;
		float happyRatio = (float) happyPoints / MetaBalance.TOTAL_HAPPY_POINT;

		_ClipMetaProgressBarPeople.scaleY = -peopleRatio * FullBarWidth;
		_ClipMetaProgressBarPeopleIcon.y = peopleRatio * FullBarWidth;
		_ClipMetaProgressBarPeopleFx.y = peopleRatio * FullBarWidth;

		_ClipMetaProgressBarHappy.scaleY = -happyRatio * FullBarWidth;
		_ClipMetaProgressBarHappyIcon.y = happyRatio * FullBarWidth;
		_ClipMetaProgressBarHappyFx.y = happyRatio * FullBarWidth;
	}

	private bool updatingProgressBar = false;
	private float tParam = 0.0f;
	/// <summary>
	/// Moves both bars one step toward the stored values. Within 2 units of the targets they snap
	/// and the animation stops. Otherwise tParam grows by deltaTime / 3 and each value is
	/// interpolated from where it is now, so the bar closes in fast and lands on the target once
	/// tParam reaches 1.
	/// </summary>
	private void UpdateMetaProgress() {
		int happyPoints = PlayerPrefs.GetInt("HappyPoint");
		int peopleCount = PlayerPrefs.GetInt("PeopleSaved");
		MovieClip BarEnd = _ClipMetaProgress.getChildByName("BarEndHook") as MovieClip;
		float FullBarWidth = BarEnd.y - _ClipMetaProgressBarPeople.y;
		float peopleRatio = (float) peopleCount / (float) MetaBalance.TOTAL_PEOPLE;
		float happyRatio = (float) happyPoints / MetaBalance.TOTAL_HAPPY_POINT;

		// Both bars must be close before stopping, so a finished people bar keeps waiting for the
		// happiness bar.
		if( Mathf.Abs( -happyRatio*FullBarWidth - _ClipMetaProgressBarHappy.scaleY ) < 2 && Mathf.Abs( -peopleRatio*FullBarWidth - _ClipMetaProgressBarPeople.scaleY ) < 2 ) {
			updatingProgressBar = false;

			_ClipMetaProgressBarPeople.scaleY = -peopleRatio*FullBarWidth;
			_ClipMetaProgressBarHappy.scaleY = -happyRatio*FullBarWidth;

			_ClipMetaProgressBarPeopleIcon.y = peopleRatio*FullBarWidth;
			_ClipMetaProgressBarHappyIcon.y = happyRatio*FullBarWidth;

			_ClipMetaProgressBarPeopleFx.y = peopleRatio*FullBarWidth;
			_ClipMetaProgressBarHappyFx.y = happyRatio*FullBarWidth;
			tParam = 0.0f;
		} else {
			tParam += Time.deltaTime / 3;
			updatingProgressBar = true;
			_ClipMetaProgressBarPeople.scaleY = Mathf.Lerp( _ClipMetaProgressBarPeople.scaleY, -peopleRatio*FullBarWidth, tParam );
			_ClipMetaProgressBarHappy.scaleY = Mathf.Lerp( _ClipMetaProgressBarHappy.scaleY, -happyRatio*FullBarWidth, tParam );

			_ClipMetaProgressBarPeopleIcon.y = Mathf.Lerp( _ClipMetaProgressBarPeopleIcon.y, peopleRatio*FullBarWidth, tParam );
			_ClipMetaProgressBarHappyIcon.y = Mathf.Lerp( _ClipMetaProgressBarHappyIcon.y, happyRatio*FullBarWidth, tParam );

			_ClipMetaProgressBarPeopleFx.y = Mathf.Lerp( _ClipMetaProgressBarPeopleFx.y, peopleRatio*FullBarWidth, tParam );
			_ClipMetaProgressBarHappyFx.y = Mathf.Lerp( _ClipMetaProgressBarHappyFx.y, happyRatio*FullBarWidth, tParam );
		}
		
	}
	
	/// <summary>
	/// Refreshes WindowOpened, the idle arrow and the back button each frame.
	/// </summary>
	public void LateUpdate() {
		if( !IsVisible ) {
			return;
		}

		if( !IsRepairPopupOpened && !IsMetaOpened && !IsLevelsOpened ) {
			WindowOpened = false;
		} else {
			WindowOpened = true;
		}

		MovieClip mcChapter1Button = ClipLevelSelectorMapL3.getChildByName( "Chapter1" ) as MovieClip;
		MovieClip mcChapter1ButtonArrow = mcChapter1Button.getChildByName( "arrow" ) as MovieClip;
		// The arrow shows after 6 seconds without a window open, because an open window keeps
		// resetting IdleTimer below.
		if(Time.time - IdleTimer > 6f) {
			mcChapter1ButtonArrow.visible = true;
			mcChapter1ButtonArrow.play();
		}

		// The back button is hidden on the bare map outside the credits, and always during the
		// intro so the repair cannot be skipped.
		if( (!IsRepairPopupOpened && !IsMetaOpened && !IsLevelsOpened && !SwfCameraManager.MainScreen.IsInCredits)|| 
		      (Game.currentLevelType == Game.LevelType.Intro) ) {
			ClipBackButton.visible = false;
		} else {
			IdleTimer = Time.time;
			mcChapter1ButtonArrow.visible = false;
			mcChapter1ButtonArrow.stop();
			// In the meta screen without the repair popup the button shows the map icon; anywhere
			// else it shows the arrow.
			if(IsMetaOpened && !IsRepairPopupOpened) {
				ClipBackButton.getChildByName("arrow").visible = false;
				ClipBackButton.getChildByName("map").visible = true;
			}
			else {
				ClipBackButton.getChildByName("arrow").visible = true;
				ClipBackButton.getChildByName("map").visible = false;
			}
			ClipBackButton.visible = true;
			// While FTUE is on, the back button shows a notification and its overlay to lead the
			// player back to the map.
			if( FTUE ) {
				ClipBackButton.getChildByName("notif").visible = true;
				(ClipBackButton.getChildByName("notif") as MovieClip).playAll();
				ClipBackButton.getChildByName("Overlay").visible = true;
			} else {
				ClipBackButton.getChildByName("notif").visible = false;
				ClipBackButton.getChildByName("Overlay").visible = false;
			}
		}
	}

	/// <summary>
	/// Puts L3 at the left offset used for the first-visit auto-scroll, as long as the map has
	/// never been dragged to its left end, and arms FirstLoad so Update scrolls it in.
	/// </summary>
	public void StartMapMovement() {
		// Camera parallax scrolling start
		int bScrolled = PlayerPrefs.GetInt( "Scrolled", 0 );
		if( bScrolled == 0 ) {
			FirstLoad = true;
			ClipLevelSelectorMapL3.x = -682;
			ClipLevelSelectorMapL2.x = ClipLevelSelectorMapL3.x * 0.3f;
			ClipLevelSelectorMapL1.x = ClipLevelSelectorMapL3.x * 0.05f;
		}
	}

	/// <summary>
	/// Per-frame work, in order: progress bar, map drag or auto-scroll, FX flights, pending intro
	/// close, clouds, review request, z-order, Escape, layout, page slide and swipe detection.
	/// </summary>
	public void Update() {
		if( !IsVisible ) {
			return;
		}

		if( mStage == null ) {
			return;
		}

		if( updatingProgressBar ) {
			UpdateMetaProgress();
		}

		// Parallax movement
		if( IsScrollingMap ) {
			// L3 follows the finger from its press position, clamped to [-683, 0]. From -300 with
			// the finger 100 to the right, L3 is -200, L2 -60 and L1 -10. Reaching the left limit
			// stores Scrolled = 1, which turns off the first-visit auto-scroll.
			float fingerMoveX = ( Input.mousePosition.x - MapFingerX_Down );

			float mapL3X = MapPositionL3X_Down + fingerMoveX;

			if( mapL3X > 0 ) {
				mapL3X = 0;
			} else if( mapL3X < -683 ) {
				mapL3X = -683;
				PlayerPrefs.SetInt( "Scrolled", 1 );
			} else {
				// Clouds follow the finger step by step only while L3 is not clamped, so they stop
				// with the map at the edges.
				float toMove = Input.mousePosition.x - MapCloudX_Down;
				MapCloudX_Down = Input.mousePosition.x;
				ClipMap_Cloud_1.x += toMove;
				ClipMap_Cloud_2.x += toMove;
				ClipMap_Cloud_3.x += toMove;
				ClipMap_Cloud_4.x += toMove;
			}
			ClipLevelSelectorMapL3.x = mapL3X;
			ClipLevelSelectorMapL2.x = ClipLevelSelectorMapL3.x * 0.3f;
			ClipLevelSelectorMapL1.x = ClipLevelSelectorMapL3.x * 0.05f;

			FirstLoad = false;
		} else if( ( FirstLoad == true ) && ( IsMetaOpened == false ) && ( IsLevelsOpened == false ) ) {
			// Camera parallax scrolling start
			if( ClipLevelSelectorMapL3.x < 0 ) {
				// Auto-scroll moves L3 and the clouds at 400 units per second; from -682 it
				// reaches 0 in about 1.7 seconds.
				float delta = ( 400f * Time.deltaTime );
				ClipLevelSelectorMapL3.x += delta;
				ClipMap_Cloud_1.x += delta;
				ClipMap_Cloud_2.x += delta;
				ClipMap_Cloud_3.x += delta;
				ClipMap_Cloud_4.x += delta;
				if( ClipLevelSelectorMapL3.x > 0 ) {
					ClipLevelSelectorMapL3.x = 0;
				}
			}

			ClipLevelSelectorMapL2.x = ClipLevelSelectorMapL3.x * 0.3f;
			ClipLevelSelectorMapL1.x = ClipLevelSelectorMapL3.x * 0.05f;

			if( ClipLevelSelectorMapL3.x >= 0 ) {
				ClipLevelSelectorMapL3.x = 0;
				ClipLevelSelectorMapL2.x = 0;
				ClipLevelSelectorMapL1.x = 0;
				FirstLoad = false;
			}
		}

		// The orphan FX flies toward the people icon in stage units, with an interpolation factor
		// growing 1.5 per second. It is kept second from the top of the stage. Within 2 units it
		// plays the grow sound and switches to frame 4, whose end calls OrphanFXStep2.
		if( OrphanFXState == 2 ) {
			ClipMetaOrphanFXTime += Time.deltaTime * 1.5f;
			Vector2 worldPos = _ClipMetaProgressBarPeopleIcon.localToGlobal( Vector2.zero );
			worldPos.x /= MovieClipUtils.SCALE_Y;
			worldPos.y /= MovieClipUtils.SCALE_Y;
			Vector2 destPos = new Vector2();
			destPos.x = Mathf.Lerp(ClipMetaOrphanFX.x, worldPos.x, ClipMetaOrphanFXTime);
			destPos.y = Mathf.Lerp( ClipMetaOrphanFX.y, worldPos.y, ClipMetaOrphanFXTime );
			ClipMetaOrphanFX.x = destPos.x;
			ClipMetaOrphanFX.y = destPos.y;
			mStage.setChildIndex( ClipMetaOrphanFX, mStage.numChildren - 2 );
			if( Vector2.Distance( destPos, worldPos ) < 2 ) {
				SwfCameraManager.Instance.PlaySound( "Meta_ProgressbarGrow" );
				ClipMetaOrphanFX.gotoAndStop( 4 );
				OrphanFXState = 3;
				ClipMetaOrphanFXTime = 0;
			}
		}
		// The same flight for the repair FX toward the happiness icon, without the z-order change.
		if( RepairFXState == 2 ) {
			ClipMetaRepairFXTime += Time.deltaTime * 1.5f;
			Vector2 worldPos = _ClipMetaProgressBarHappyIcon.localToGlobal( Vector2.zero );
			worldPos.x /= MovieClipUtils.SCALE_Y;
			worldPos.y /= MovieClipUtils.SCALE_Y;
			Vector2 destPos = new Vector2();
			destPos.x = Mathf.Lerp( ClipMetaRepairFX.x, worldPos.x, ClipMetaRepairFXTime ); 
			destPos.y = Mathf.Lerp( ClipMetaRepairFX.y, worldPos.y, ClipMetaRepairFXTime );
			ClipMetaRepairFX.x = destPos.x;
			ClipMetaRepairFX.y = destPos.y;
			if( Vector2.Distance( destPos, worldPos ) < 2 ) {
				SwfCameraManager.Instance.PlaySound( "Meta_ProgressbarGrow" );
				ClipMetaRepairFX.gotoAndStop( 4 );
				RepairFXState = 3;
				ClipMetaRepairFXTime = 0;
			}
		}

		// Closes the repair popup 2 seconds after the intro repair, then disarms the timer.
		if(EndIntroLockTime > 0.0f && Time.time - EndIntroLockTime > 2.0f) {
			OnHideRepair(null);
			EndIntroLockTime = -1.0f;
		}

		MoveClouds();

		if( _tryPrompt ) {
			SwfCameraManager.Instance.AskForReview();
			_tryPrompt = false;
		}

		// The coin counter sits just below the promo while the promo is open and on top otherwise.
		// The back button and promo are pushed above it later in this method.
		if( mStage.numChildren > 1 ) {
			if( IsPromoPopupOpened ) {
				int promoSwfIndex = mStage.getChildIndex( ClipPromoPopup );
				// Coin display z over promo
				mStage.setChildIndex( ClipCoinsCounter, promoSwfIndex-1 );
			} else {
				mStage.setChildIndex( ClipCoinsCounter, mStage.numChildren-1  );
			}
		}

		// Escape closes one layer per press: promo together with tiles, then repair popup, meta,
		// tiles and credits. With nothing open it sends a quit hit, unless analytics are disabled,
		// and quits the application.
		if( Input.GetKeyDown( KeyCode.Escape ) ) {
			if(IsPromoPopupOpened) {
				OnHidePromo(null);
				OnHideTiles(null);
			} else if(IsRepairPopupOpened) {
				OnHideRepair(null);
			} else if(IsMetaOpened) {
				OnHideMeta(null);
			} else if(IsLevelsOpened) {
				OnHideTiles(null);
			} else if(SwfCameraManager.MainScreen.IsInCredits) {
				SwfCameraManager.MainScreen.CloseCredits();
			} else {
				// Quit hit on GUA
				if(!Analytics.gua.analyticsDisabled) {
					Analytics.gua.beginHit(GoogleUniversalAnalytics.HitType.Appview);
					Analytics.gua.addContentDescription("Quit");
					Analytics.gua.addSessionControl( false );

					Analytics.gua.sendHit();
				}
				Application.Quit();
			}
		}

		// Set all positions
		MovieClipUtils.SetPosition( ClipLevelSelectorMap, SpriteAlignment.Center );
		// Re-anchored every frame so the clips stay aligned to the current scaled screen size.
		MovieClipUtils.SetPosition( ClipMeta, SpriteAlignment.Center );
		MovieClipUtils.SetPosition( ClipPromoPopup, SpriteAlignment.Center );
		MovieClipUtils.SetPosition( ClipMetaProgressBar, SpriteAlignment.BottomRight );
		MovieClipUtils.SetPosition( ClipCoinsCounter, SpriteAlignment.TopRight );
		MovieClipUtils.SetPosition( ClipBackButton, SpriteAlignment.BottomLeft );

		// The back button goes to the top of the stage every frame.
		mStage.setChildIndex( ClipBackButton, mStage.numChildren - 1 );

		if( IsPromoPopupOpened ) {
			mStage.setChildIndex( ClipPromoPopup, mStage.numChildren - 1 );
		}

		// While the finger is down the page target is the centre plus MoveDelta, so the page
		// follows the finger; otherwise it is the centre.
		float target = MovieClipUtils.ScreenWidthScaled / 2.0f + MoveDelta;
		if( !IsMouseDown ) {
			target -= MoveDelta;
		}

		// Within 2 units the slide ends: the page snaps, Transitioning resets, the old page leaves
		// the stage and the listing shows the current page. Otherwise both pages move by distance
		// * deltaTime * 10, so a 500-unit gap at 16 ms moves 80 units.
		float distance = target - CurrentTileList.x;
		if( Mathf.Abs( distance ) < 2.0f ) {
			// Transition ended
			Transitioning = 0;
			CurrentTileList.x = target;
			mStage.removeChild( PreviousTileList );

			if(!IsExtensionChapter) {
				MovieClip mcPageList = ClipLevelSelectorPageListing.getChildByName( "PageList" ) as MovieClip;			
				if( mcPageList.currentFrame != CurrentPage + 1 ) {
					mcPageList.gotoAndStop( CurrentPage + 1 );
				}
			}

		} else {
			CurrentTileList.x += ( distance * Time.deltaTime * 10.0f );
			PreviousTileList.x += ( distance * Time.deltaTime * 10.0f );
		}

		if( IsLevelsOpened ) {
			if( !IsPromoPopupOpened ) {
				if( Input.GetMouseButtonDown( 0 ) ) {
					MouseDownPos = Input.mousePosition;
					IsMouseDown = true;
				}
				if( Input.GetMouseButtonUp( 0 ) ) {
					IsMouseDown = false;
				}
				if( IsMouseDown == true ) {
					Vector3 MouseUpPos = Input.mousePosition;
					MoveDelta = MouseUpPos.x - MouseDownPos.x;

					// A drag past 15% of the screen width (150 at width 1000) changes page:
					// dragging left goes to the next page and dragging right to the previous one.
					// The drag then ends and the listing is updated straight away.
					float SwipeThreshold = MovieClipUtils.ScreenWidthScaled * 0.15f;
					if( Mathf.Abs( MoveDelta ) > SwipeThreshold ) {
						Transitioning = 0;
						if( MoveDelta < 0 ) {
							GotoNextPage();
						}

						if( MoveDelta > 0 ) {
							GotoPreviousPage();
						}

						MoveDelta = 0.0f;
						IsMouseDown = false;

						if(!IsExtensionChapter) {
							MovieClip mcPageList = ClipLevelSelectorPageListing.getChildByName( "PageList" ) as MovieClip;
							mcPageList.gotoAndStop( CurrentPage + 1 );
						}
					}
					// Drags of 5% of the width or less are zeroed, so a small wobble neither
					// shifts the page nor blocks the tile click in OnLevelSelect.
					if( Mathf.Abs( MoveDelta ) <= MovieClipUtils.ScreenWidthScaled * 0.05f ) {
						MoveDelta = 0.0f;
					}
				}
			}
		}
	}
}
