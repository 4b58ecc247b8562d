// Stand-in input source for the headless engine: turns command lines (from standard input or a file) into Input state and GUI events.
//
// One command a line; Apply returns how many frames the host runs next (-1 = quit):
//   key NAME        press KeyCode NAME (e.g. Escape, F11, A, 1, UpArrow): down one frame, up the next  -> 2
//   hold NAME N     hold KeyCode NAME down for N frames, then let it up  -> N + 1
//   click TEXT      click the button or toggle drawn with that text (exact, else the first one whose text
//                   starts with TEXT, any case; an empty text shows as its style name, e.g. "(MapButton)") -> 1
//   type TEXT       type TEXT into the focused text field (the first one drawn if none has focus), or a
//                   number into a focused slider -> 1
//   mouse X Y       move the mouse to screen pixel X Y (origin at the bottom left, as Input.mousePosition) -> 1
//   mouseclick X Y  move there and click the left button: down one frame, up the next -> 2
//   frames N        run N frames -> N
//   quit            -> -1
// Empty lines and lines starting with '#' do nothing (0); an unknown command is reported on the log (0).
using System;
using System.Globalization;

namespace UnityEngine {

public static class InputCommands {
	public static int Apply(string line) {
		line = (line ?? string.Empty).Trim();
		if (line.Length == 0 || line.StartsWith("#")) return 0;
		var sp = line.IndexOf(' ');
		var cmd = sp < 0 ? line : line.Substring(0, sp);
		var arg = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
		var xy = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		float x = 0, y = 0;
		var hasXY = xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			&& float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
		int n;
		KeyCode key;
		switch (cmd) {
			case "key":
			case "hold":
				n = 1;
				if (cmd == "hold" && (xy.Length != 2 || !int.TryParse(xy[1], out n) || n < 1)) break;
				if (cmd == "hold") arg = xy[0];
				if (arg.Length == 1 && char.IsDigit(arg[0])) arg = "Alpha" + arg;
				if (!Enum.TryParse(arg, true, out key) || !Enum.IsDefined(typeof(KeyCode), key) || char.IsDigit(arg[0])) break;
				Input.Queue(0, new Event(EventType.KeyDown) { keyCode = key, character = key >= KeyCode.Space && key < KeyCode.Delete ? (char)key : '\0' });
				Input.Queue(n, new Event(EventType.KeyUp) { keyCode = key });
				return n + 1;
			case "click":
				if (arg.Length == 0) break;
				Input.Queue(0, new Event(EventType.MouseUp) { clickText = GUI.ResolveClick(arg) });
				return 1;
			case "type":
				if (arg.Length == 0) break;
				Input.Queue(0, new Event(EventType.KeyDown) { typeText = arg, character = arg[0] });
				return 1;
			case "mouse":
				if (!hasXY) break;
				Input.Queue(0, new Event(EventType.MouseMove) { mousePosition = new Vector2(x, Screen.height - y) });
				return 1;
			case "mouseclick":
				if (!hasXY) break;
				Input.Queue(0, new Event(EventType.MouseDown) { mousePosition = new Vector2(x, Screen.height - y) });
				Input.Queue(1, new Event(EventType.MouseUp) { mousePosition = new Vector2(x, Screen.height - y) });
				return 2;
			case "frames":
				if (!int.TryParse(arg, out n) || n < 0) break;
				return n;
			case "quit":
				return -1;
		}
		EngineHost.log.WriteLine("unknown command: " + line);
		return 0;
	}
}

}
