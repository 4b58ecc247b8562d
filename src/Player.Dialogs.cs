/*
 * Drives the end-of-game and confirmation dialogs as hand-written state machines. Each
 * enumerator's MoveNext switches on _state. The default case runs first and hands Unity an
 * instruction with Yield(n, ...), and the case numbered n handles what follows. Case 1 is the
 * finished state set by YieldDefault(1), and it returns false. Winning runs the escape fade, posts
 * the result and opens the game-over UI, which identifies the inventory, loops on a menu, then
 * restarts, loads the loader or quits.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
public partial class Player : MonoBehaviour
{
    internal sealed partial class MercyDialogGenerator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
    {
        internal sealed partial class MercyDialogEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
        {
            /// <summary>
            /// Asks once whether to spare the creature, then acts on the answer in state 2. A
            /// creature already dead at either step gets no dialog or no outcome.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // Checked again because the creature may have died while the dialog was
                        // open.
                        if (!creature.IsDead())
                        {
                            // Answer 1 is read as "Have Mercy" and 0 as "Kill!".
                            if (WI.messageAnswer == 1)
                            {
                                // Mercy is recorded on the original creature as a tag named
                                // "mercy-" plus the spared creature's race.
                                Player.originalCreature.IncTag(RuntimeServices.op_Addition("mercy-", creature.monsterType.race));
                                if (ransom) ransom.DropNear(Player.creature);
                                if (!String.IsNullOrEmpty(thanks)) WI.DoQuickMessage(thanks);
                                WI.DoQuickMessage(creature.I("disappear"));
                                index = 0;
                                items = creature.inventory.items;
                                itemCount = items.Length;
                                // Everything the spared creature carried is used up before its
                                // object is destroyed, so only the ransom, placed near the player,
                                // remains.
                                for (; index < itemCount; index++) items[index].UseUp();
                                UnityEngine.Object.Destroy(creature.gameObject);
                            }
                            else
                            {
                                // Killing instead uses up the ransom and starts the creature's
                                // death coroutine with the cause "mercilessness", credited to
                                // Player.creature.
                                if (ransom) ransom.UseUp();
                                self.StartCoroutine_Auto(creature.Die("mercilessness", Player.creature, null, Vector3.zero));
                            }
                            YieldDefault(1);
                        }
                        return false;
                    default:
                        if (creature.IsDead()) return false;
                        return Yield(2, WI.DoModalDialog(creature.LabelA(), plea, new string[] {
                            "Kill!",
                            "Have Mercy"
                        }));
                }
            }
        }
    }
    [System.Serializable]
    internal sealed class EscapeGenerator : Boo.Lang.GenericGenerator<UnityEngine.WaitForSeconds>
    {
        internal Player owner;
        public EscapeGenerator(Player player)
        {
            owner = player;
        }
        public override System.Collections.Generic.IEnumerator<UnityEngine.WaitForSeconds> GetEnumerator()
        {
            return new Player.EscapeGenerator.EscapeEnumerator(owner);
        }
        [System.Serializable]
        internal sealed class EscapeEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.WaitForSeconds>, System.Collections.IEnumerator
        {
            internal Item zaw;
            /// <summary>
            /// Fade units per second; at 0.15, fade takes about 6.7 s to go from 0 to 1.
            /// </summary>
            internal float fadeSpeed;
            internal float fade;
            internal Bloom bloom;
            internal float clickStartTime;
            internal Player owner;
            public EscapeEnumerator(Player player)
            {
                owner = player;
            }
            /// <summary>
            /// State flow: default sets up the ending and waits 2.5 s; state 2 starts the fade;
            /// state 3 runs each frame until fade reaches 1; then a one-time scene setup runs;
            /// state 4 polls each frame for the click; the game-over UI follows.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // Runs once. It sets the fade text and clears the click flag, so an
                        // earlier click cannot end the wait in state 4.
                        fadeSpeed = 0.15f;
                        WI.fadeToText = owner.WinMessage();
                        WI.fadeToClicked = false;
                        fade = 0;
                        break;
                    case 3:
                        // Adds deltaTime times fadeSpeed each frame.
                        fade += Time.deltaTime * fadeSpeed;
                        break;
                    case 4:
                        break;
                    default:
                        // DoGameOverUI later tests this flag to skip a second score post and the
                        // tombstone.
                        owner.escapedWithAmulet = true;
                        Player.CalculateScore();
                        owner.StartCoroutine_Auto(owner.PostResult("won!"));
                        zaw = Player.ZawInInventory();
                        Player.gameOver = true;
                        // The naked achievement needs both a naked body now and the naked tag. The
                        // diet achievements below are granted when the opposing tag was never set;
                        // no "non-carnivore" tag, for example, grants carnivore.
                        if (Player.creature.IsNaked() && Player.creature.TagBoolean("naked")) Player.achieve.naked.Add(999999f);
                        if (!Player.creature.TagBoolean("non-carnivore")) Player.achieve.carnivore.Add(999999f);
                        if (!Player.creature.TagBoolean("non-vegetarian")) Player.achieve.vegetarian.Add(999999f);
                        if (Player.creature.TagBoolean("NM37")) Player.achieve.winNightmare.Add(999999f);
                        Player.achieve.win.Add(999999f);
                        // Records the original creature's class label, so a win while in another
                        // body counts for the starting class.
                        Player.achieve.winCharacters.Add(Player.originalCreature.monsterType.Label1());
                        Player.SaveAchievements();
                        // The save is deleted only after achievements are stored.
                        Dungeon.instance.DeleteSave();
                        // Time scale goes back to 1 so the 2.5 s wait and the deltaTime-based fade
                        // run at normal speed.
                        UnityEngine.Time.timeScale = 1f;
                        Player.creature.Unpolymorph();
                        Player.creature.blindness.Set(false);
                        // Started by name so StopCoroutine can stop it by the same name once the
                        // fade completes.
                        Player.creature.StartCoroutine("DoWinBehaviour");
                        WI.mode = UIMode.FadeTo;
                        // Alpha starts at 0 so the white overlay fades in from clear.
                        WI.fadeToColor = new Color(1f, 1f, 1f, 0f);
                        return Yield(2, new UnityEngine.WaitForSeconds(2.5f));
                }
                // State 4 skips the fade and the setup and only polls for the click.
                if (_state != 4)
                {
                    if (fade < 1f)
                    {
                        // Alpha is fade squared, so the white eases in: fade 0.5 gives alpha 0.25.
                        WI.fadeToColor = new Color(1f, 1f, 1f, fade * fade);
                        return YieldDefault(3);
                    }
                    // Runs once, on the frame the fade reaches 1.
                    Player.creature.StopCoroutine("DoWinBehaviour");
                    WI.ConfirmCurrentTutorial();
                    WI.StopTutorials();
                    UnityEngine.Camera.main.nearClipPlane = 1f;
                    bloom = UnityEngine.Camera.main.GetComponent<Bloom>();
                    if (bloom) bloom.enabled = true;
                    if (zaw) zaw.UseUp();
                    // The win object is placed 8 units along world z from the camera's position.
                    UnityEngine.GameObject.Instantiate(Dungeon.instance.winObject, UnityEngine.Camera.main.transform.position + new Vector3(0, 0, 8), Quaternion.identity);
                    WI.FadeToClick(new Color(1f, 1f, 1f, 0.5f), 4f);
                    clickStartTime = Time.time;
                }
                if (!WI.fadeToClicked)
                {
                    return YieldDefault(4);
                }
                // After the click, the overlay fades back to clear while the game-over UI starts.
                WI.FadeToClick(new Color(1f, 1f, 1f, 0f), 4f);
                owner.StartCoroutine_Auto(owner.DoGameOverUI("You won!"));
                YieldDefault(1);
                return false;
            }
        }
    }
    /// <summary>
    /// Starts the quit dialog as a coroutine on the Player instance; callers do not wait for it.
    /// </summary>
    public static void DoQuitDialog() { instance.StartCoroutine_Auto(new QuitDialogGenerator(instance).GetEnumerator()); }

    [System.Serializable]
    internal sealed class QuitDialogGenerator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
    {
        internal Player owner;
        public QuitDialogGenerator(Player player)
        {
            owner = player;
        }
        public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
        {
            return new Player.QuitDialogGenerator.QuitDialogEnumerator(owner);
        }
        [System.Serializable]
        internal sealed class QuitDialogEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
        {
            internal Player owner;
            public QuitDialogEnumerator(Player player)
            {
                owner = player;
            }
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // Buttons map to 0 Resume, 1 Save & Quit and 2 Quit, and Resume just ends.
                        // Quit marks gaveUp, so the game-over UI skips the tombstone and asks
                        // "What now?" without waiting for a click.
                        if (WI.messageAnswer == 1) WI.SaveAndQuit(); else if (WI.messageAnswer == 2)
                        {
                            owner.gaveUp = true;
                            owner.StartCoroutine_Auto(owner.DoGameOverUI("You gave up."));
                        }
                        YieldDefault(1);
                        return false;
                    default:
                        return Yield(2, WI.DoModalDialog("Quit", "Are you sure you want to quit? Your efforts will be lost!", new string[] {
                            "Resume",
                            "Save & Quit",
                            "Quit"
                        }));
                }
            }
        }
    }
    /// <summary>
    /// Started without waiting from both the win sequence and the game-over UI; end becomes the
    /// "end" field of every record written.
    /// </summary>
    public virtual IEnumerator<WWW> PostResult(string end) { return new PostResultGenerator(end, this).GetEnumerator(); }

    [System.Serializable]
    internal sealed class PostResultGenerator : Boo.Lang.GenericGenerator<UnityEngine.WWW>
    {
        internal string end;
        internal Player owner;
        public PostResultGenerator(string end, Player player)
        {
            this.end = end;
            owner = player;
        }
        public override System.Collections.Generic.IEnumerator<UnityEngine.WWW> GetEnumerator()
        {
            return new Player.PostResultGenerator.PostResultEnumerator(end, owner);
        }
        [System.Serializable]
        internal sealed class PostResultEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.WWW>, System.Collections.IEnumerator
        {
            internal int depth;
            internal TextTree scoreTree;
            internal string[] kills;
            internal string highScoresText;
            internal TextTree highScores;
            internal StringReader reader;
            /// <summary>
            /// Rank to write; -1 means the score does not enter the table.
            /// </summary>
            internal int slot;
            /// <summary>
            /// Starts at this score, so only entries strictly below it can be replaced.
            /// </summary>
            internal int lowestScore;
            internal int rank;
            internal TextTree entry;
            internal int entryScore;
            internal string keySalt;
            internal string url;
            internal UnityEngine.WWWForm form;
            internal string email;
            internal WWW www;
            internal string end;
            internal Player owner;
            public PostResultEnumerator(string end, Player player)
            {
                this.end = end;
                owner = player;
            }
            /// <summary>
            /// Everything up to the web request runs in the default case; state 2 only handles the
            /// reply.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // An error is logged as an error. A reply of "dup" shows a tutorial note,
                        // and any other reply is logged as the posted result.
                        if (!String.IsNullOrEmpty(www.error)) Debug.LogError(RuntimeServices.op_Addition("Error from scores.example: ", www.error)); else if (www.text == "dup") WI.GiveTutorial(String.Empty, "Hmmm..."); else Debug.Log(RuntimeServices.op_Addition("Results posted to scores.example #", www.text));
                        YieldDefault(1);
                        return false;
                    default:
                        Player.CalculateScore();
                        // Depth is the creature's negated height, rounded; y = -12.4, for example,
                        // gives 12.
                        depth = Mathf.RoundToInt(-Player.creature.transform.position.y);
                        // Outside single-player, the score tree goes to every player before the
                        // cheat check, so cheat games still broadcast it.
                        if (Dungeon.gameMode != GameMode.Single)
                        {
                            scoreTree = new TextTree("WazHackScore");
                            owner.AddStateInfo(scoreTree);
                            scoreTree.Add("depth", depth);
                            scoreTree.Add("end", end);
                            scoreTree.AddText("scoreDetail", Player.scoreText);
                            PlayerInfo.SendGameOverToAll(scoreTree.ToString());
                        }
                        // Cheat games stop here, with no local high score and no post.
                        if (Dungeon.cheat) return false;
                        kills = Dungeon.PlayerMonsterKills();
                        highScoresText = HackPrefs.GetString("HighScores");
                        // The local table is read from HackPrefs; an empty string starts a new
                        // one.
                        highScores = null;
                        if (!String.IsNullOrEmpty(highScoresText))
                        {
                            reader = new StringReader(highScoresText);
                            highScores = TextTree.Read(reader).Subtree("WazHackHS");
                        }
                        else highScores = new TextTree("WazHackHS");
                        slot = -1;
                        lowestScore = Player.score;
                        rank = 1;
                        // The first empty rank from 1 to 50 wins outright. Otherwise the slot goes
                        // to the rank with the lowest score strictly below this one. Example: all
                        // 50 are full, the lowest is 300 at rank 17, and this score is 500, giving
                        // slot 17. A score no higher than every entry leaves slot -1.
                        while (rank <= 50)
                        {
                            entry = highScores.Subtree(rank.ToString());
                            if (entry != null)
                            {
                                entryScore = entry.GetInt("score");
                                if (entryScore < lowestScore)
                                {
                                    slot = rank;
                                    lowestScore = entryScore;
                                }
                            }
                            else
                            {
                                slot = rank;
                                break;
                            }
                            rank++;
                        }
                        if (slot >= 0)
                        {
                            // The slot is overwritten in place; ranks are slot keys and are not
                            // reordered here.
                            highScores.Remove(slot.ToString());
                            entry = highScores.Add(slot.ToString());
                            owner.AddStateInfo(entry);
                            entry.Add("depth", depth);
                            entry.Add("end", end);
                            HackPrefs.SetString("HighScores", highScores.ToString());
                        }
                        // Admin sessions keep the local record but never post.
                        if (WI.IsAdmin()) return false;
                        // Posting is skipped when the threshold is negative, the score is below
                        // it, or a debug mode is on outside the editor.
                        if (WI.postScoreThreshold < 0 || WI.postScoreThreshold > Player.score || (!Application.isEditor && Player.InDebugMode()))
                        {
                            YieldDefault(1);
                            return false;
                        }
                        keySalt = "SCORE_KEY_PLACEHOLDER";
                        url = "/postresults";
                        url = RuntimeServices.op_Addition(AllipacaEngine.baseUrl, url);
                        form = new WWWForm();
                        // The key field is the MD5 digest of the character name, the score and
                        // keySalt joined as text.
                        form.AddField("key", (string)new MD5(RuntimeServices.op_Addition(RuntimeServices.op_Addition(Player.creature.characterName, Player.score), keySalt)));
                        // Account fields are added only when logged in. The email is sent only as
                        // an MD5 digest, and the password is sent only when an email is stored.
                        if (WI.LoggedIn())
                        {
                            form.AddField("passkey", PlayerPrefs.GetString("guildKey"));
                            email = PlayerPrefs.GetString("guildEmail");
                            if (!String.IsNullOrEmpty(email))
                            {
                                form.AddField("email", (string)new MD5(RuntimeServices.op_Addition(email, "EMAIL_SALT_PLACEHOLDER")));
                                form.AddField("password", PlayerPrefs.GetString("guildPassword"));
                            }
                        }
                        form.AddField("seed", Dungeon.instance.seed);
                        form.AddField("type", Convert.ToInt32(Dungeon.gameMode));
                        form.AddField("build", WI.instance.buildVersion.text);
                        // At most the first three kill lines are sent.
                        if (kills.Length > 0) form.AddField("kills1", kills[0]);
                        if (kills.Length > 1) form.AddField("kills2", kills[1]);
                        if (kills.Length > 2) form.AddField("kills3", kills[2]);
                        form.AddField("character", Player.creature.characterName);
                        form.AddField("class", Player.creature.monsterType.Label1());
                        form.AddField("originalClass", Player.originalCreature.monsterType.Label1());
                        form.AddField("level", Player.creature.xpLevel);
                        form.AddField("originalLevel", Player.originalCreature.xpLevel);
                        form.AddField("score", Player.score);
                        form.AddField("scoreDetail", Player.scoreText);
                        form.AddField("time", (int)Player.creature.time);
                        form.AddField("end", end);
                        form.AddField("depth", depth);
                        // The request is yielded, so state 2 runs once it completes.
                        www = new WWW(url, form);
                        return Yield(2, www);
                }
            }
        }
    }
    /// <summary>
    /// cause is trimmed for the tombstone and posted as the end text unless the game was won.
    /// </summary>
    public virtual IEnumerator<YieldInstruction> DoGameOverUI(string cause) { return new GameOverUIGenerator(cause, this).GetEnumerator(); }

    [System.Serializable]
    internal sealed class GameOverUIGenerator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
    {
        internal string cause;
        internal Player owner;
        public GameOverUIGenerator(string cause, Player player)
        {
            this.cause = cause;
            owner = player;
        }
        public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
        {
            return new Player.GameOverUIGenerator.GameOverUIEnumerator(cause, owner);
        }
        [System.Serializable]
        internal sealed class GameOverUIEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
        {
            internal string causeText;
            internal string saveData;
            internal Item item;
            internal bool dialogAnswered;
            internal string probeInfo;
            internal string[] kills;
            internal string[] choices;
            internal int killCount;
            internal string text;
            internal string choice;
            internal string[] scoreTexts;
            internal Texture[] scoreIcons;
            internal UnityEngine.YieldInstruction scoreList;
            internal int itemIndex;
            internal Item[] items;
            internal int itemCount;
            internal int killIndex;
            internal string[] killList;
            internal int killListCount;
            internal string cause;
            internal Player owner;
            public GameOverUIEnumerator(string cause, Player player)
            {
                this.cause = cause;
                owner = player;
            }
            /// <summary>
            /// State map: default prepares and may wait 2 s (to state 2); 2 identifies items and
            /// asks; 3 handles the menu answer; 4 follows the score list, where Bug! sends a report
            /// (to state 5); 5 to 9 return to the menu; 10 polls for a click; 11 acts on the final
            /// choice.
            /// </summary>
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        return IdentifyAndAsk();
                    case 3:
                        return ShowChoice();
                    case 4:
                        if (WI.messageAnswer == -2)
                        {
                            return Yield(5, owner.StartCoroutine_Auto(WI.instance.SendBugReport(saveData, false)));
                        }
                        return AskWhatToSee();
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                        return AskWhatToSee();
                    case 10:
                        return WaitForClick();
                    case 11:
                        // 2 (Again!) starts a new game with no preselected class, 1 (Menu) loads
                        // the loader, and any other answer quits.
                        if (WI.messageAnswer == 2)
                        {
                            WI.mode = UIMode.Generating;
                            Dungeon.prechooseClass = String.Empty;
                            Application.LoadLevel(Levels.Game);
                        }
                        else if (WI.messageAnswer == 1) Application.LoadLevel(Levels.Loader); else Application.Quit();
                        YieldDefault(1);
                        return false;
                    default:
                        // Trims the cause to a tombstone phrase: "You were killed by a rat"
                        // becomes "killed by a rat", and "yourself" becomes "himself" for a male
                        // creature and "herself" otherwise.
                        causeText = cause.Replace("You were ", String.Empty);
                        causeText = causeText.Replace("You ", String.Empty);
                        causeText = causeText.Replace("yourself", Player.creature.sex != Sex.Male ? "herself" : "himself");
                        // A dead creature slows time to 0.35. WaitForSeconds counts scaled time,
                        // so the 2 s wait below lasts about 5.7 real seconds; IdentifyAndAsk
                        // restores a scale of 1.
                        Time.timeScale = !Player.creature.IsDead() ? 1f : 0.35f;
                        Player.gameOver = true;
                        Player.SaveAchievements();
                        // Save data is captured before the save is deleted, so the Bug! report can
                        // still send it.
                        saveData = Dungeon.instance.CurrentGameSaveData();
                        Dungeon.instance.DeleteSave();
                        // A win has already posted its score in the escape sequence.
                        if (!owner.escapedWithAmulet)
                        {
                            Player.CalculateScore();
                            owner.StartCoroutine_Auto(owner.PostResult(causeText));
                        }
                        if (Player.creature.IsDead())
                        {
                            return Yield(2, new UnityEngine.WaitForSeconds(2f));
                        }
                        return IdentifyAndAsk();
                }
            }
            private bool IdentifyAndAsk()
            {
                Time.timeScale = 1f;
                itemIndex = 0;
                items = Player.creature.inventory.items;
                itemCount = items.Length;
                // Every carried item has its curse status, enchantment and type made known before
                // the menu opens.
                for (; itemIndex < itemCount; items[itemIndex].enchantmentKnown = true, items[itemIndex].type.identified = true, itemIndex++) items[itemIndex].bucKnown = true;
                dialogAnswered = false;
                probeInfo = Player.creature.ProbeInfo();
                kills = Dungeon.PlayerMonsterKills();
                // The menu is No, then Score or Scores, then Attributes when probe info exists,
                // then Kills when there are kills, then Yes. A single-player game with kills but
                // no probe info, for example, gives No, Score, Kills, Yes.
                choices = new string[] {
                    "No",
                    Dungeon.gameMode != GameMode.Single ? "Scores" : "Score"
                };
                if (!String.IsNullOrEmpty(probeInfo)) choices = (string[])RuntimeServices.AddArrays(typeof(string), choices, new string[] {
                    "Attributes"
                });
                if (kills.Length > 0) choices = (string[])RuntimeServices.AddArrays(typeof(string), choices, new string[] {
                    "Kills"
                });
                killCount = 0;
                killIndex = 0;
                killList = kills;
                killListCount = killList.Length;
                // Total kills are the sum of Util.NumberPrefix over each kill line.
                for (; killIndex < killListCount; killIndex++) killCount = killCount + Util.NumberPrefix(killList[killIndex]);
                choices = (string[])RuntimeServices.AddArrays(typeof(string), choices, new string[] {
                    "Yes"
                });
                return AskWhatToSee();
            }
            private bool AskWhatToSee()
            {
                return Yield(3, WI.DoModalDialog("Game Over", "Do you want your possessions identified?\n\nOr something else?", choices));
            }
            private bool ShowChoice()
            {
                // The first answer, whatever it is, stops tutorials and, unless the game was won
                // or given up, fades to the tombstone.
                if (!dialogAnswered)
                {
                    WI.ConfirmCurrentTutorial();
                    WI.StopTutorials();
                    if (!owner.escapedWithAmulet && !owner.gaveUp) WI.FadeToTombstone(causeText);
                }
                // No (0) leaves the menu.
                if (WI.messageAnswer == 0)
                {
                    return FinishGame();
                }
                dialogAnswered = true;
                // Negative answers show the menu again.
                if (WI.messageAnswer < 0)
                {
                    return AskWhatToSee();
                }
                // Choices are matched by label because the optional entries shift positions.
                choice = choices[WI.messageAnswer];
                if (choice == "Score" || choice == "Scores")
                {
                    scoreTexts = PlayerInfo.ScoreInfoTexts();
                    scoreIcons = PlayerInfo.ScoreInfoIcons();
                    scoreList = WI.DoListNoSelect(scoreTexts, scoreIcons, choice, RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("You scored ", Player.score), " points in "), Util.TimeString((float)Player.creature.time)), " of game time."), new string[] {
                        "OK",
                        "Bug!"
                    });
                    // State 4 checks for the Bug! button, read as -2.
                    return Yield(4, scoreList);
                }
                if (choice == "Attributes")
                {
                    return Yield(6, WI.DoModalDialog("Your Attributes", Player.creature.ProbeInfo(), new string[] {
                        "OK"
                    }));
                }
                if (choice == "Kills")
                {
                    return Yield(7, WI.DoListNoSelect(kills, (Texture[])null, "Kills", RuntimeServices.op_Addition(Util.PluralNumber(killCount, "creature"), " vanquished:")));
                }
                if (choice == "Yes")
                {
                    // An empty inventory shows a message instead of the item list.
                    if (Player.creature.inventory.items.Length == 0)
                    {
                        return Yield(8, WI.DoModalMessage("Inventory", "You had nothing."));
                    }
                    return Yield(9, WI.DoInventoryNoSelection(Player.creature.inventory, "Inventory"));
                }
                return AskWhatToSee();
            }
            private bool FinishGame()
            {
                // Asks at once in desktop builds, or after a win or a give-up. On mobile, in the
                // web player and in the editor, a death first waits for a click on a clear fade.
                if ((!WI.mobile && !Application.isWebPlayer && !Application.isEditor) || owner.escapedWithAmulet || owner.gaveUp)
                {
                    return AskWhatNow();
                }
                WI.FadeToClick(new Color(0, 0, 0, 0), 2f);
                return WaitForClick();
            }
            private bool WaitForClick()
            {
                if (!WI.fadeToClicked)
                {
                    return YieldDefault(10);
                }
                return AskWhatNow();
            }
            private bool AskWhatNow()
            {
                WI.gameStarted = false;
                WI.mode = UIMode.None;
                // The web player skips the question and returns to the loader.
                if (Application.isWebPlayer)
                {
                    Application.LoadLevel(Levels.Loader);
                    YieldDefault(1);
                    return false;
                }
                return Yield(11, WI.DoModalDialog("Game Over", "What now?", new string[] {
                    "Quit",
                    "Menu",
                    "Again!"
                }));
            }
        }
    }
    [System.Serializable]
    internal sealed class StoreSpellGenerator : Boo.Lang.GenericGenerator<UnityEngine.Coroutine>
    {
        internal Staff staff;
        internal Player owner;
        public StoreSpellGenerator(Staff staff, Player player)
        {
            this.staff = staff;
            owner = player;
        }
        public override System.Collections.Generic.IEnumerator<UnityEngine.Coroutine> GetEnumerator()
        {
            return new Player.StoreSpellGenerator.StoreSpellEnumerator(staff, owner);
        }
        [System.Serializable]
        internal sealed class StoreSpellEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.Coroutine>, System.Collections.IEnumerator
        {
            internal LearnedSpell spell;
            internal Staff staff;
            internal Player owner;
            public StoreSpellEnumerator(Staff staff, Player player)
            {
                this.staff = staff;
                owner = player;
            }
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // A negative answer means no spell was chosen, so the staff is left
                        // unchanged.
                        if (WI.messageAnswer < 0)
                        {
                            return false;
                        }
                        // A non-negative answer indexes Player.creature.spells, as ChooseSpell
                        // leaves it.
                        spell = Player.creature.spells[WI.messageAnswer];
                        staff.imbuedSpell = spell.type;
                        Player.ExerciseSkill(spell.type);
                        // Storing spends the spell's full mana cost and exercises its skill once.
                        Player.creature.mana = Player.creature.mana - spell.type.ManaRequired();
                        WI.DoQuickMessage(RuntimeServices.op_Addition(RuntimeServices.op_Addition(staff.imbuedSpell.Label(), " can now be cast from "), staff.LabelYour()));
                        YieldDefault(1);
                        return false;
                    default:
                        // ChooseSpell runs with no default, no staves and no special attacks, so
                        // only learned spells are listed.
                        return Yield(2, owner.StartCoroutine_Auto(owner.ChooseSpell(RuntimeServices.op_Addition("Store spell in ", staff.LabelYour()), -1, false, false)));
                }
            }
        }
    }
    [System.Serializable]
    internal sealed class SmashGemGenerator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
    {
        internal Staff staff;
        internal Player owner;
        public SmashGemGenerator(Staff staff, Player player)
        {
            this.staff = staff;
            owner = player;
        }
        public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
        {
            return new Player.SmashGemGenerator.SmashGemEnumerator(staff, owner);
        }
        [System.Serializable]
        internal sealed class SmashGemEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
        {
            internal Staff staff;
            internal Player owner;
            public SmashGemEnumerator(Staff staff, Player player)
            {
                this.staff = staff;
                owner = player;
            }
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // Answer 1 is read as Smash. The staff's particles return to the neutral
                        // colour, the bound gem is used up, and binding a new gem starts at once.
                        if (WI.messageAnswer == 1)
                        {
                            staff.chargeParticles.startColor = Staff.neutralColor;
                            staff.compoundedItem.UseUp();
                            owner.StartCoroutine_Auto(owner.BindGem(staff));
                        }
                        YieldDefault(1);
                        return false;
                    default:
                        return Yield(2, WI.DoModalDialog("Smash", RuntimeServices.op_Addition(RuntimeServices.op_Addition("Do you want smash ", staff.compoundedItem.LabelThe()), "?"), new string[] {
                            "No",
                            "Smash"
                        }));
                }
            }
        }
    }
    /// <summary>
    /// Also started directly by the smash dialog after the old gem is used up.
    /// </summary>
    public virtual IEnumerator<YieldInstruction> BindGem(Staff staff) { return new BindGemGenerator(staff, this).GetEnumerator(); }

    [System.Serializable]
    internal sealed class BindGemGenerator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
    {
        internal Staff staff;
        internal Player owner;
        public BindGemGenerator(Staff staff, Player player)
        {
            this.staff = staff;
            owner = player;
        }
        public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
        {
            return new Player.BindGemGenerator.BindGemEnumerator(staff, owner);
        }
        [System.Serializable]
        internal sealed class BindGemEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
        {
            internal UnityEngine.YieldInstruction selection;
            internal Staff staff;
            internal Player owner;
            public BindGemEnumerator(Staff staff, Player player)
            {
                this.staff = staff;
                owner = player;
            }
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // A null selection means no item passed IsBindableGem. Otherwise a chosen
                        // gem is compounded into the staff at index 0, and FixCompoundedGem runs
                        // afterwards.
                        if (selection == null) WI.DoMessage("Bind Gem", "You have no gems that can be bound."); else if (WI.inventorySelectedItem)
                        {
                            staff.CompoundWith(WI.inventorySelectedItem, 0);
                            staff.FixCompoundedGem();
                        }
                        YieldDefault(1);
                        return false;
                    default:
                        selection = WI.DoInventorySelectOneFiltered(Player.creature.inventory, RuntimeServices.op_Addition("Bind to ", staff.LabelYour()), owner.IsBindableGem);
                        return Yield(2, selection);
                }
            }
        }
    }
    [System.Serializable]
    internal sealed class LevelUpGenerator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
    {
        internal string msg;
        public LevelUpGenerator(string msg)
        {
            this.msg = msg;
        }
        public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
        {
            return new Player.LevelUpGenerator.LevelUpEnumerator(msg);
        }
        [System.Serializable]
        internal sealed class LevelUpEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
        {
            internal string msg;
            public LevelUpEnumerator(string msg)
            {
                this.msg = msg;
            }
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // "Level up..." (1) opens the talents panel; OK gives a tutorial hint
                        // pointing at the portrait instead.
                        if (WI.messageAnswer == 1) WI.ShowCharacterSheet(UpgradePanel.Talents); else WI.GiveTutorialInput("skilltalentup", "Upgrade skills and talents", WI.input.character, "your portrait");
                        YieldDefault(1);
                        return false;
                    default:
                        // The level-10 achievement records the class only at level 10 or higher
                        // and only in the original body.
                        if (Player.creature.xpLevel >= 10 && Player.creature == Player.originalCreature) Player.achieve.level10s.Add(Player.creature.monsterType.Label1());
                        Sound.Find("LevelUp").PlayUI();
                        return Yield(2, WI.DoModalDialog(RuntimeServices.op_Addition("Level ", Player.creature.xpLevel), msg, new string[] {
                            "OK",
                            "Level up..."
                        }));
                }
            }
        }
    }
    [System.Serializable]
    internal sealed class SkillUpGenerator : Boo.Lang.GenericGenerator<UnityEngine.YieldInstruction>
    {
        internal string msg;
        public SkillUpGenerator(string msg)
        {
            this.msg = msg;
        }
        public override System.Collections.Generic.IEnumerator<UnityEngine.YieldInstruction> GetEnumerator()
        {
            return new Player.SkillUpGenerator.SkillUpEnumerator(msg);
        }
        [System.Serializable]
        internal sealed class SkillUpEnumerator : Boo.Lang.GenericGeneratorEnumerator<UnityEngine.YieldInstruction>, System.Collections.IEnumerator
        {
            internal string msg;
            public SkillUpEnumerator(string msg)
            {
                this.msg = msg;
            }
            public override bool MoveNext()
            {
                switch (_state)
                {
                    case 1:
                        return false;
                    case 2:
                        // "Skills..." (1) opens the skills panel; OK just ends.
                        if (WI.messageAnswer == 1) WI.ShowCharacterSheet(UpgradePanel.Skills);
                        YieldDefault(1);
                        return false;
                    default:
                        // The level-up sound plays with a -0.25 argument here, and the tutorial
                        // hint is given before the dialog opens.
                        Sound.Find("LevelUp").PlayUI(-0.25f);
                        WI.GiveTutorialInput("skillup", "Upgrade your skills", WI.input.character, "your portrait");
                        return Yield(2, WI.DoModalDialog("Skills", msg, new string[] {
                            "OK",
                            "Skills..."
                        }));
                }
            }
        }
    }
}
