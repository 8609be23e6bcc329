// The start: does the host's part. Loads the level, runs frames from typed lines and prints what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BE.Core;
using BE.LevelManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

// Invariant culture makes Hold's float.TryParse read a dot as the decimal mark and makes every F2
// print use one, whatever the machine's locale.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Level.Register();
LevelLoader.LoadLevel(Level.Name);
string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith('#'))
        continue;
    if (words[0] == "select" && words.Length == 2)
    {
        if (!Level.Select(words[1])) Console.WriteLine($"no object named {words[1]}");
        continue;
    }
    // E.g. 25 Horizontal1=1 Jump1 holds those keys for 25 frames, and 0 only sets keys and prints;
    // a rejected line runs no frame, though Hold may have changed keys before the word it
    // rejected.
    if (!int.TryParse(words[0], out var frames) || frames < 0 || !Level.Hold(words[1..]))
    {
        Console.WriteLine($"can't read: {line.Trim()} (wanted: N [AXIS=VALUE]... [BUTTON]..., or select NAME)");
        continue;
    }
    var sounds = new List<string>();
    for (int i = 0; i < frames; i++)
    {
        // Play counts are snapshotted before each frame and compared after it, collecting every
        // source that played in any of the frames; sounds lists each name once.
        var plays = UnityEngine.Object.FindObjectsOfType<AudioSource>().ToDictionary(a => a, a => a.Plays);
        Level.Frame();
        sounds.AddRange(plays.Where(p => p.Key.Plays > p.Value).Select(p => p.Key.gameObject.name));
    }
    Console.WriteLine($"t={Time.time:F2} {Player(Level.P1)} {Player(Level.P2)} coin pos={Xy(Level.Coin.transform.position)} "
        + $"vel={Xy(Level.Coin.GetComponent<Rigidbody2D>().velocity)} held={Holder()} anim={Level.Coin.GetComponent<Animator>().State} "
        + $"sounds={(sounds.Count == 0 ? "-" : string.Join(",", sounds.Distinct()))} loads={SceneManager.LoadCount}");
}

static string Xy(Vector2 v) => $"({v.x:F2},{v.y:F2})";

static string Holder() => new[] { Level.P1, Level.P2 }.FirstOrDefault(p => p.transform.GetComponentInChildren<CoinCatcher>().HasCoin)?.name ?? "no";

static string Player(GameObject player)
{
    var body = player.GetComponent<Rigidbody2D>();
    var aim = player.transform.Find("Aim");
    var animator = player.transform.GetComponentInChildren<Animator>();
    // Negative infinity, the initial time and Play's default, means no time was given, so nothing
    // is printed.
    var time = float.IsNegativeInfinity(animator.NormalizedTime) ? "" : $"@{animator.NormalizedTime:F2}";
    return $"{player.name} pos={Xy(player.transform.position)} vel={Xy(body.velocity)} face={player.transform.localScale.x:F2} "
        + $"gravity={body.gravityScale:F2} stamina={player.GetComponent<StaminaController>().StaminaPercentage:F2} "
        + $"aim={(aim.gameObject.activeSelf ? aim.eulerAngles.z.ToString("F2") : "off")} anim={animator.State}{time}{string.Concat(animator.Triggers.Select(t => "+" + t))}";
}
