/*
 * Drives the game from typed commands and reports the screen as text. Launch resets the engine,
 * registers both scene builders, loads scene 0 and settles. Execute parses one command, turns it
 * into key, touch, button or dialog input or plain elapsed time, and then calls Settle so the
 * clock runs until motion ends. Print writes the screen name with its open overlays, the board
 * grid, the player's counts and every visible Text. shownLines keeps the last line printed for
 * each component, so unchanged texts and crown counts are written once and repeat only after they
 * change, disappear, or "show" clears the map.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The Unity player's part: runs the scenes, feeds typed commands as input, and tells
/// what the screen shows after each.</summary>
public class Player
{
    /// <summary>
    /// Keyed by a Text or a menu card component and holding the indented line last written for it.
    /// An entry is dropped when its component stops being visible, so the line prints again when
    /// the component reappears.
    /// </summary>
    private readonly Dictionary<Component, string> shownLines = new Dictionary<Component, string>();
    private readonly TextWriter output;

    public Player(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>Starts the player on scene 0; a test may change the main scene once it is built.</summary>
    public void Launch(Action afterMainSceneBuilt = null)
    {
        Engine.Reset();
        Scenes.Register();
        if (afterMainSceneBuilt != null)
        {
            // The builder given here runs BuildMain first, so afterMainSceneBuilt sees the main
            // scene's objects already made and wired.
            Engine.RegisterScene(1, () =>
            {
                Scenes.BuildMain();
                afterMainSceneBuilt();
            });
        }
        SceneManager.LoadScene(0);
        // Lets the loading scene's startup play out before the first Print.
        Settle();
    }

    /// <summary>Runs one command and the time it takes; false for an unknown command.</summary>
    public bool Execute(string line)
    {
        // Splitting into at most two parts keeps everything after the first word as one argument,
        // so "tile 2 3" gives "tile" and "2 3".
        var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            // A blank line counts as handled and runs no time.
            return true;
        }
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0].ToLowerInvariant())
        {
            case "key":
                // Key names are parsed ignoring case. An unknown name makes Enum.Parse throw
                // ArgumentException, which Program catches and reports.
                Input.Feed(Enum.Parse<KeyCode>(arg, true));
                break;
            case "swipe":
                Swipe(arg.ToLowerInvariant());
                break;
            case "click":
                Click(arg);
                break;
            case "tile":
                // "tile 1 3" gives rc = {1, 3} and clicks row 1, column 3. A non-number throws
                // FormatException and a lone number gives IndexOutOfRangeException, and Program
                // catches both.
                var rc = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                ClickTile(rc[0], rc[1]);
                break;
            case "answer":
                // Like clicks, the answer goes through Engine.Run. A label that no open dialog
                // offers is only reported.
                Engine.Run(() =>
                {
                    if (!NativeDialog.Answer(arg))
                    {
                        output.WriteLine("no open dialog has a button " + arg);
                    }
                });
                break;
            case "wait":
                // Invariant culture makes "0.5" parse the same under any machine locale.
                Engine.RunFor(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "pause":
                Engine.SendApplicationPause(true);
                break;
            case "resume":
                Engine.SendApplicationPause(false);
                break;
            case "show":
                // Forgetting the last printed lines makes the next Print write every visible text
                // again, not just the changed ones.
                shownLines.Clear();
                break;
            case "quit":
                Application.Quit();
                // Returns before Settle, so no game time runs after the quit request.
                return true;
            default:
                // Unknown commands return before Settle, so they cost no game time.
                return false;
        }
        // Every accepted command, pause and resume included, is followed by Settle.
        Settle();
        return true;
    }

    private void Swipe(string direction)
    {
        // Every swipe starts at (540, 960) and travels 300 pixels. "left" ends at (240, 960) and
        // "up" at (540, 1260). Any other word, "down" included, ends at (540, 660).
        var start = new Vector2(540, 960);
        var move = direction == "left" ? new Vector2(-300, 0) : direction == "right" ? new Vector2(300, 0)
            : direction == "up" ? new Vector2(0, 300) : new Vector2(0, -300);
        // One touch that begins at start and ends at the shifted spot, fed as two separate inputs.
        Input.Feed(touches: new[] { new Touch { phase = TouchPhase.Began, position = start } });
        Input.Feed(touches: new[] { new Touch { phase = TouchPhase.Ended, position = start + move } });
    }

    public void Click(string name)
    {
        // Candidates are active buttons whose object name or language label matches, ignoring
        // case. Names such as Yes, No, Close and Resume repeat across panels, so the first
        // clickable match wins, and which one that is depends on which panels are active.
        var candidates = Engine.AllObjects().Select(go => go.GetComponent<Button>())
            .Where(b => b != null && b.gameObject.activeInHierarchy && Matches(b, name)).ToList();
        var button = candidates.FirstOrDefault(b => b.IsClickable());
        if (button == null)
        {
            // Separates a name that matches nothing shown from one whose buttons exist but are not
            // clickable right now.
            output.WriteLine(candidates.Count == 0 ? "no button " + name + " is shown" : name + " can not be clicked now");
            return;
        }
        Engine.Run(button.onClick.Invoke);
    }

    private static bool Matches(Button button, string name)
    {
        if (string.Equals(button.gameObject.name, name, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        var label = button.GetComponent<ButtonLanguageBehaviour>();
        // Lets the language list's buttons be clicked by the language name they display.
        return label != null && string.Equals(label.txtName.text, name, StringComparison.OrdinalIgnoreCase);
    }

    public void ClickTile(int row, int col)
    {
        var board = GameController.Instance == null ? null : GameController.Instance.currentGameManager;
        var tile = board == null ? null : board.GetHolderFromArray(row, col).tile;
        // No game, no current board, or no tile in that holder all give the same message as a tile
        // that cannot be clicked.
        if (tile == null || !tile.tileButton.IsClickable())
        {
            output.WriteLine("tile " + row + " " + col + " can not be clicked now");
            return;
        }
        Engine.Run(tile.tileButton.onClick.Invoke);
    }

    /// <summary>Runs the clock on until moves and effects are done.</summary>
    public void Settle()
    {
        float start = Time.time;
        // Effects get four seconds from the start. Each step taken while the wheel turns moves
        // that limit to four seconds past now, so the effects wait counts from when the wheel
        // stops. Example: start at 10 and the wheel stops near 17, so busy stepping may go on
        // until about 21, while the wheel alone can keep the loop going no later than 30.
        float effectsEnd = start + 4f;
        // Every command gets at least half a second of game time, even when nothing is busy.
        Engine.RunFor(0.5f);
        // A quit request ends the wait at once.
        while (!Engine.QuitRequested && ((Engine.Busy(2f) && Time.time < effectsEnd) || (WheelTurning() && Time.time < start + 20f)))
        {
            if (WheelTurning())
            {
                effectsEnd = Time.time + 4f;
            }
            Engine.Step();
        }
    }

    private static bool WheelTurning()
    {
        var spinner = GameController.Instance == null ? null : GameController.Instance.spinnerController;
        // The wheel also counts as turning while it is in its Appear state with the spin button
        // active but not interactable.
        return spinner != null && (spinner.wheelController.isRotating
            || (spinner.state == SpinnerController.State.Appear && spinner.btnSpin.gameObject.activeSelf && !spinner.btnSpin.interactable));
    }

    public static bool Visible(Component c)
    {
        // activeInHierarchy already covers inactive parents. The loop adds a faded CanvasGroup or
        // a zero x scale on the component itself or on any ancestor.
        if (!c.gameObject.activeInHierarchy)
        {
            return false;
        }
        for (var t = c.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if ((group != null && group.alpha <= 0) || t.localScale.x == 0)
            {
                return false;
            }
        }
        return true;
    }

    public string Screen()
    {
        var game = GameController.Instance;
        if (game == null)
        {
            // Reported while no GameController exists yet, for example during scene 0.
            return "loading";
        }
        // The first part is the movement manager's state in lower case. Each shown overlay
        // follows, joined as in "menu + wheel".
        var parts = new List<string> { GameUIMovementManager.Instance.state.ToString().ToLowerInvariant() };
        var overlays = new (string name, bool shown)[]
        {
            ("first time question", UnityEngine.Object.FindObjectOfType<FirstTimePanel>() != null),
            ("tutorial", game.tutorialController.canvasGroup.alpha > 0),
            ("target", game.targetManager.canvasGroup.alpha > 0),
            ("out of moves", game.outOfMovePanel.canvasGroup.alpha > 0),
            ("end screen", game.gameEndController.endgameCanvasGroup.alpha > 0),
            ("rating", game.ratingPanelBehaviour.gameObject.activeSelf),
            ("mini shop", UnityEngine.Object.FindObjectOfType<MiniShopController>() != null),
            ("wheel", game.spinnerController.canvasGroup.alpha > 0),
            ("wheel reward", Visible(game.spinnerController.rewardController)),
            ("unlock panel", game.mainMenuController.allMainMenuButton.Any(b => b.unlockPanel.gameObject.activeInHierarchy)),
            ("language list", game.optionController.selectLanguageBehaviour.gameObject.activeInHierarchy),
            ("credits", game.gameUIController.credit.canvasGroup.alpha > 0),
            ("daily leaderboard", game.dailyLeaderboard.canvasGroup.alpha > 0),
            ("dialog", NativeDialog.IsOpen)
        };
        parts.AddRange(overlays.Where(o => o.shown).Select(o => o.name));
        return string.Join(" + ", parts);
    }

    private static string Cell(HolderBehaviour holder)
    {
        // Cell codes: "#" for an empty holder type and "." for a holder with no tile. Otherwise
        // "MAX", "H", a frozen 8 as "8*", a painter 16 as "P16", a unicorn 4 as "U4", or the plain
        // number.
        if (holder.holderType == HolderType.Empty)
        {
            return "#";
        }
        var tile = holder.tile;
        if (tile == null)
        {
            return ".";
        }
        switch (tile.TileType)
        {
            case TileType.Max:
                return "MAX";
            case TileType.Heart:
                return "H";
            case TileType.Frozen:
                return tile.Number + "*";
            case TileType.Painter:
                return "P" + tile.Number;
            case TileType.UniCorn:
                return "U" + tile.Number;
            default:
                return tile.Number.ToString();
        }
    }

    public static string Board()
    {
        var board = GameController.Instance == null ? null : GameController.Instance.currentGameManager;
        // No grid is printed without a board and its holders, while the board's group is faded
        // out, or while the movement manager is on the menu.
        if (board == null || board.allHolder == null || board.canvasGroup.alpha <= 0 || GameUIMovementManager.Instance.state == GameUIMovementManager.State.Menu)
        {
            return null;
        }
        var sb = new StringBuilder();
        // For example "score 120  best 300  (mode, state)", followed by one line per row.
        sb.AppendLine("score " + ScoreTracker.Instance.Score + "  best " + ScoreTracker.Instance.HighScore + "  (" + board.gameMode + ", " + board.state + ")");
        for (int r = 0; r < board.numOfRows; r++)
        {
            for (int c = 0; c < board.numOfCols; c++)
            {
                // PadLeft(7) right-aligns each cell in a seven-character column. Longer cells are
                // not cut.
                sb.Append(Cell(board.GetHolderFromArray(r, c)).PadLeft(7));
            }
            sb.AppendLine();
        }
        // TrimEnd drops the last row's newline, so WriteLine adds only one.
        return sb.ToString().TrimEnd();
    }

    private void PrintCrowns(Component card, string name, Image[] crowns, Sprite won)
    {
        // Whether the row is shown is judged from its first crown alone.
        if (!Visible(crowns[0]))
        {
            shownLines.Remove(card);
            return;
        }
        // Crowns are counted by their sprite, giving for example "Classic crowns: 2/3".
        PrintChanged(card, name + " crowns: " + crowns.Count(c => c.sprite == won) + "/" + crowns.Length);
    }

    private void PrintChanged(Component key, string line)
    {
        var shown = "  " + line;
        // TryGetValue fails for a new key, so a component's first sighting always prints.
        if (!shownLines.TryGetValue(key, out var last) || last != shown)
        {
            shownLines[key] = shown;
            output.WriteLine(shown);
        }
    }

    public void Print()
    {
        // The screen name, the board and the counts print on every call. Texts and crowns print
        // only when they change.
        output.WriteLine("== " + Screen());
        var board = Board();
        if (board != null)
        {
            output.WriteLine(board);
        }
        var data = PlayerDataManagement.Instance == null ? null : PlayerDataManagement.Instance.currentData;
        if (data != null)
        {
            output.WriteLine("coins " + data.coin + "  remover " + data.remover + "  doubler " + data.doubler + "  undo " + data.undo);
        }
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            // A disabled Text, a fully transparent colour, a hidden ancestor or an empty string
            // all count as not shown.
            bool visible = text.enabled && text.color.a > 0 && Visible(text) && !string.IsNullOrEmpty(text.text);
            if (!visible)
            {
                shownLines.Remove(text);
                continue;
            }
            // The thresholds accept pure red such as the (1, 0, 0) the scene builder gives
            // redColor and notEnoughColor. Newlines become " / " so each text stays on one output
            // line.
            bool red = text.color.r > 0.9f && text.color.g < 0.1f && text.color.b < 0.1f;
            PrintChanged(text, text.gameObject.name + ": " + text.text.Replace("\n", " / ") + (red ? " (red)" : ""));
        }
        var game = GameController.Instance;
        if (game != null)
        {
            // the crowns won on each menu card are sprites: told from the crown images SetupCrown sets
            foreach (var card in game.mainMenuController.allMainMenuButton)
            {
                PrintCrowns(card, card.mapId, card.crowns, card.sprWhiteCrown);
            }
            PrintCrowns(game.todayChallenge, "Daily", game.todayChallenge.crowns, game.todayChallenge.sprWhiteCrown);
        }
        foreach (var line in DeviceLog.Take())
        {
            // Device log lines get a "  > " prefix that sets them apart from screen text.
            output.WriteLine("  > " + line);
        }
    }
}
