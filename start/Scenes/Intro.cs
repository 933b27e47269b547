// Scene "intro": the main menu (MainMenuUI under MainUIInterfaceManager) with the screens it opens,
// GameManager, PurchaseManager and the menu sounds (AudioManagerUI).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameStart
{
    /// <summary>
    /// Builds the intro scene in code. It creates the services, then one root canvas whose
    /// MainUIInterfaceManager receives each menu screen. Each screen is built by its own method
    /// below, with its buttons and toggles bound to that screen component's handlers.
    /// </summary>
    static class Intro
    {
        public const string Name = "intro";

        /// <summary>
        /// The canvas's children are created in the order of the assignments below. MainMenu runs
        /// Lock, which reads ShuyanSceneManager.Instance, so that instance must already exist when
        /// this method reaches the main menu.
        /// </summary>
        public static void Build()
        {
            // Wakes first: it creates MenuManager and the other services the menus use in Awake.
            var game = new GameObject("GameManager").AddComponent<GameManager>();
            // Both the GameManager and every LockUntil made in Lock take their config from
            // Scenes.buildConfig, so the menu and the lock checks read the same build settings.
            game.buildConfig = Scenes.buildConfig;
            new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            MenuSounds();

            var canvas = Ui.Node("MainMenuCanvas", null);
            canvas.AddComponent<Canvas>();
            // The raycaster is kept so the main menu can be handed it as its CanvasRaycaster.
            var raycaster = canvas.AddComponent<GraphicRaycaster>();
            canvas.AddComponent<Animator>();   // headphone hint and the Hide fade (no clips)
            var manager = canvas.AddComponent<MainUIInterfaceManager>();
            var t = canvas.transform;
            manager.mainMenuUIScript = MainMenu(t, raycaster);
            manager.saveSlotsUIScript = SaveSlots(t);
            manager.optionsUIScript = Options(t);
            manager.creditsUIScript = Credits(t);
            manager.difficultyUIScript = Difficulty(t);
            manager.buyEpisodesUIScript = BuyEpisodes(t);
            // The busy screen is just a BusyUI node with a spinner image as its only child.
            manager.busyUIScript = Ui.Node("Busy", t, false).AddComponent<BusyUI>();
            Ui.Image("Spinner", manager.busyUIScript.transform);
            // The popup is built last, so it sits after the other screens among the canvas's
            // children.
            manager.popUpUIScript = PopUp(t);
        }

        // The UI sounds the menus play (blank clips). It lives on across scenes: the copy a later
        // visit to the menu brings destroys itself.
        static void MenuSounds()
        {
            // The list is replaced outright, so it holds exactly the six entries added below. Each
            // entry is one SoundClip per SfxType with a single clip.
            var sounds = new GameObject("AudioManagerUI").AddComponent<AudioManagerUI>();
            sounds.sfx = new List<SoundClip>();
            // Each clip's name is its type's ToString, for example SfxType.MenuOpen gives a clip
            // named "MenuOpen".
            foreach (var type in new[] { SfxType.ButtonPress, SfxType.MenuOpen, SfxType.MenuClose, SfxType.MenuSwipe, SfxType.Narrative, SfxType.Objective })
                sounds.sfx.Add(new SoundClip { Type = type, Clips = new[] { new AudioClip { name = type.ToString() } } });
        }

        /// <summary>
        /// Only the buttons MainMenuUI keeps a field for are stored. The credits and link buttons
        /// are just bound to their handlers.
        /// </summary>
        static MainMenuUI MainMenu(Transform parent, GraphicRaycaster raycaster)
        {
            var go = Ui.Node("MainMenu", parent);
            var menu = go.AddComponent<MainMenuUI>();
            var t = go.transform;
            menu.CanvasRaycaster = raycaster;
            menu.profileButton = Ui.Button("ProfileButton", t, menu.SaveScreenHandler, "PROFILE");
            menu.optionsButton = Ui.Button("OptionsButton", t, menu.OptionsScreenHandler, "OPTIONS");
            Ui.Button("CreditsButton", t, menu.CreditsScreenHandler, "CREDITS");
            menu.quitButton = Ui.Button("QuitButton", t, menu.QuitHandler, "QUIT");
            Ui.Button("WebsiteButton", t, () => menu.OpenWebsite());
            Ui.Button("TwitterButton", t, menu.OpenTwitter);
            Ui.Button("FacebookButton", t, menu.OpenFacebook);

            // The episode carousel: one page per episode, each with its play button (whose text the
            // code sets), and a dot per page.
            var scroll = Ui.Add<PageScrollRectUI>("Episodes", t);
            scroll.vertical = false;
            // numPages, the button and dot arrays and the loop bound are all 3. Change them
            // together, or the indexes in the loop run past an array's end.
            scroll.numPages = 3;
            var content = Ui.Node("Content", scroll.transform);
            content.AddComponent<HorizontalLayoutGroup>();
            scroll.content = (RectTransform)content.transform;
            var dots = Ui.Node("Dots", scroll.transform).AddComponent<ToggleGroup>();
            menu.playButtons = new Button[3];
            scroll.scrollDotsToggle = new Toggle[3];
            var texts = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                // A fresh local per pass gives each play button's lambda its own number: page 0
                // calls StartGame(1), page 2 calls StartGame(3). Capturing i instead would leave
                // every button seeing 3 after the loop, and so calling StartGame(4).
                int episode = i + 1;
                var page = Ui.Node("Episode" + episode, content.transform);
                Ui.Label("Title", page.transform, "EPISODE_" + episode);
                menu.playButtons[i] = Ui.Button("Ep" + episode + "PlayButton", page.transform, () => menu.StartGame(episode));
                // The label is the button's child. The three labels sit in a temporary array until
                // they are copied into the three named fields below.
                texts[i] = Ui.Label("Ep" + episode + "PlayButtonText", menu.playButtons[i].transform);
                // All dots share one ToggleGroup, and only the first starts on, matching the
                // carousel's first page.
                scroll.scrollDotsToggle[i] = Ui.Toggle("Dot" + episode, dots.transform, null, null, dots, i == 0);
            }
            menu.ep1PlayButtonText = texts[0];
            menu.ep2PlayButtonText = texts[1];
            menu.ep3PlayButtonText = texts[2];

            // Both mode buttons go through Lock, which adds a LockUntil and an overlay image to
            // each.
            menu.adventureButton = Ui.Button("AdventureButton", t, menu.StartAdventure, "ADVENTURE");
            Lock(menu.adventureButton);
            menu.tournamentButton = Ui.Button("TournamentButton", t, menu.StartTournament, "TOURNAMENT");
            Lock(menu.tournamentButton);
            // The trophy image is added after Lock, so it is the tournament button's last child,
            // after the lock overlay.
            Ui.Image("Trophy", menu.tournamentButton.transform);
            return menu;
        }

        // The modes stay locked until episode 1's last scene, the narrative after its fights, is done
        // (the popups: "Finish the story").
        static void Lock(Button button)
        {
            // LockUntil gets the button, its Image and its first child Text, so the lock can act
            // on all three.
            var lockUntil = button.gameObject.AddComponent<LockUntil>();
            lockUntil.button = button;
            lockUntil.image = button.GetComponent<Image>();
            lockUntil.label = button.GetComponentInChildren<Text>();
            lockUntil.LockOverlay = Ui.Image("LockOverlay", button.transform);
            // Episode numbers count from 1 here, while the episode list counts from 0, so episode
            // 1 is episodes[0].
            lockUntil.unlockEpisode = 1;
            // The scene index is the position of the Narrative.Episode1 scene in episode 1's scene
            // list. FindIndex gives -1 when no scene has that name.
            lockUntil.unlockScene = ShuyanSceneManager.Instance.episodes[0].scenes.FindIndex(s => s.sceneName == Narrative.Episode1);
            lockUntil.buildConfig = Scenes.buildConfig;
        }

        static SaveSlotsUI SaveSlots(Transform parent)
        {
            var go = Ui.Node("SaveSlots", parent, false);
            var ui = go.AddComponent<SaveSlotsUI>();
            var group = go.AddComponent<ToggleGroup>();
            Ui.Label("Title", go.transform, "PROFILE");
            // Four slots, each a toggle in one shared group, so at most one is on at a time.
            ui.saveSlotElements = new SaveSlotElement[4];
            for (int i = 0; i < 4; i++)
            {
                // The slot is copied per pass and counts from 0, so SaveSlot1's toggle and delete
                // button both pass 0.
                int slot = i;
                // The listener ignores the toggle's new value. When the group moves the selection,
                // both the toggle turning off and the one turning on call SetSaveSlot with their
                // own index.
                var toggle = Ui.Toggle("SaveSlot" + (i + 1), go.transform, null, on => ui.SetSaveSlot(slot), group);
                ui.saveSlotElements[i] = new SaveSlotElement
                {
                    saveSlotToggle = toggle,
                    saveSlotLabelText = Ui.Label("Label", toggle.transform),
                    saveSlotDateText = Ui.Label("Date", toggle.transform),
                    deleteSlotButton = Ui.Button("DeleteButton", toggle.transform, () => ui.DeleteSaveSlot(slot)),
                    saveSlotUsedObj = Ui.Image("Used", toggle.transform).gameObject,
                };
            }
            // BACK calls the screen's own Hide.
            Ui.Button("CloseButton", go.transform, ui.Hide, "BACK");
            return ui;
        }

        internal static OptionsUI Options(Transform parent)
        {
            var go = Ui.Node("Options", parent, false);
            var ui = go.AddComponent<OptionsUI>();
            var t = go.transform;
            Ui.Label("Title", t, "OPTIONS");
            ui.musicSlider = Ui.Slider("MusicSlider", t, "MUSIC", 1f);
            // Each slider's listener ignores the value passed to it and hands over the slider
            // itself, so the handler reads the value from the slider.
            ui.musicSlider.onValueChanged.AddListener(v => ui.MusicVolumeChanged(ui.musicSlider));
            ui.sfxSlider = Ui.Slider("SfxSlider", t, "SOUND_FX", 1f);
            ui.sfxSlider.onValueChanged.AddListener(v => ui.FxVolumeChanged(ui.sfxSlider));
            ui.voSlider = Ui.Slider("VoSlider", t, "VOICE", 1f);
            ui.voSlider.onValueChanged.AddListener(v => ui.VOVolumeChanged(ui.voSlider));
            // Subtitles start on.
            ui.subtitlesToggle = Ui.Toggle("SubtitlesToggle", t, "SUBTITLES", ui.SubtitlesToggle, null, true);

            // International build: English, or Chinese (simplified when the second toggle is on).
            var languageRow = Ui.Node("LanguageRow", t);
            // English starts on and Chinese off, matching the first choice in the comment above.
            ui.LanguageToggle = Ui.Toggle("EnglishToggle", languageRow.transform, "ENGLISH", ui.ToggleLanguage, null, true);
            ui.ChineseToggle = Ui.Toggle("ChineseToggle", languageRow.transform, "SIMPLIFIED_CHINESE", ui.ToggleChinese);
            // Only the language row counts as a tablet item.
            ui.tabletItems = new List<GameObject> { languageRow };

            // PC only (hidden by OptionsUI.Start): resolution, full screen and the language list.
            ui.resolutions = Ui.Dropdown("ResolutionDropdown", t, ui.ResolutionChanged);
            ui.fullscreenToggle = Ui.Toggle("FullscreenToggle", t, "FULLSCREEN", ui.FullscreenToggle);
            ui.language = Ui.Dropdown("LanguageDropdown", t, ui.LanguageChanged);
            ui.pcItems = new List<GameObject> { ui.resolutions.gameObject, ui.fullscreenToggle.gameObject, ui.language.gameObject };

            Ui.Button("CloseButton", t, ui.Hide, "BACK");
            return ui;
        }

        static CreditsUI Credits(Transform parent)
        {
            var go = Ui.Node("Credits", parent, false);
            var ui = go.AddComponent<CreditsUI>();
            Ui.Label("Title", go.transform, "CREDITS");
            // The scroll view moves only vertically, and the credits label sits inside its
            // content.
            ui.scrollRect = Ui.Add<ScrollRect>("ScrollView", go.transform);
            ui.scrollRect.horizontal = false;
            var content = Ui.Node("Content", ui.scrollRect.transform);
            ui.scrollRect.content = (RectTransform)content.transform;
            ui.creditsText = Ui.Label("CreditsText", content.transform);
            Ui.Button("CloseButton", go.transform, ui.Hide, "BACK");
            return ui;
        }

        static DifficultyUI Difficulty(Transform parent)
        {
            var go = Ui.Node("Difficulty", parent, false);
            var ui = go.AddComponent<DifficultyUI>();
            var group = go.AddComponent<ToggleGroup>();
            var t = go.transform;
            Ui.Label("Title", t, "DIFFICULTY");
            // The difficulty indexes are 0 easy, 1 normal, 2 hard, and easy starts on. As with the
            // save slots, a toggle turning off also calls ChangeDifficulty with its own index.
            ui.EasyToggle = Ui.Toggle("EasyToggle", t, "MODE_EASY", on => ui.ChangeDifficulty(0), group, true);
            ui.NormalToggle = Ui.Toggle("NormalToggle", t, "MODE_NORMAL", on => ui.ChangeDifficulty(1), group);
            ui.HardToggle = Ui.Toggle("HardToggle", t, "MODE_DIFFICULT", on => ui.ChangeDifficulty(2), group);
            // Continue is the only way out of this screen. No BACK button is built for it.
            ui.ContinueButton = Ui.Button("ContinueButton", t, ui.SetDifficultyAndContinue, "CONTINUE");
            return ui;
        }

        static BuyEpisodesUI BuyEpisodes(Transform parent)
        {
            var go = Ui.Node("BuyEpisodes", parent, false);
            var ui = go.AddComponent<BuyEpisodesUI>();
            var t = go.transform;
            // Each purchase option is bound to one PurchaseManager product ID and one title key.
            ui.Episode2 = Option("Episode2", t, ui, PurchaseManager.PRODUCT_EPISODE2, "EPISODE_2");
            ui.Episode3 = Option("Episode3", t, ui, PurchaseManager.PRODUCT_EPISODE3, "EPISODE_3");
            ui.EpisodePack = Option("EpisodePack", t, ui, PurchaseManager.PRODUCT_EPISODEPACK, "EPISODE_PACK");
            ui.OfflineMessage = Ui.Label("OfflineMessage", t, "OFFLINE").gameObject;
            Ui.Button("CloseButton", t, ui.Hide, "BACK");
            return ui;
        }

        /// <summary>
        /// Builds one purchase option's node: image, title, description and a buy button. The
        /// option object itself is a plain value and is not attached to the node.
        /// </summary>
        static BuyEpisodesUI.PurchaseOption Option(string name, Transform parent, BuyEpisodesUI ui, string product, string titleKey)
        {
            var go = Ui.Node(name, parent);
            var option = new BuyEpisodesUI.PurchaseOption { product = product };
            option.Image = Ui.Image("Image", go.transform);
            option.Title = Ui.Label("Title", go.transform, titleKey);
            option.Description = Ui.Label("Description", go.transform);
            // The lambda captures this call's product, so each buy button buys only its own
            // product.
            option.Button = Ui.Button("BuyButton", go.transform, () => ui.Buy(product));
            // The price label is the buy button's child and is left blank here.
            option.ButtonText = Ui.Label("Price", option.Button.transform);
            return option;
        }

        internal static PopUpUI PopUp(Transform parent)
        {
            var go = Ui.Node("PopUp", parent, false);
            var ui = go.AddComponent<PopUpUI>();
            var t = go.transform;
            ui.popUpSubHeadingText = Ui.Label("SubHeading", t);
            ui.popUpIcon = Ui.Image("Icon", t);
            ui.popUpText = Ui.Label("Message", t);
            // No handler is given for YES or NO here.
            ui.yesButton = Ui.Button("YesButton", t, null, "YES");
            ui.noButton = Ui.Button("NoButton", t, null, "NO");
            return ui;
        }
    }
}
