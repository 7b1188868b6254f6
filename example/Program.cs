// The host's part: loads "SampleScene", then plays one second (50 frames) for each typed line.
using System;
using UnityEngine;
using static SampleScene;

Load();
string line;
while ((line = Console.ReadLine()) != null)
{
    // Restart reloads the scene, as the tests check, so the fields read after the frames name the
    // new objects.
    if (line.Contains("restart")) ui.Restart();
    if (line.Contains("quit")) ui.Quit();
    // Tested before any frames play, so a line containing quit ends the loop at once.
    if (Application.quitRequested) break;
    // Command words are cut out first because their letters would count as keys: "restart" holds s
    // and a, "esc" holds s.
    string keys = line.Replace("restart", "").Replace("esc", "");
    Input.axes["Vertical"] = (keys.Contains('w') ? 1 : 0) - (keys.Contains('s') ? 1 : 0);
    Input.axes["Horizontal"] = (keys.Contains('d') ? 1 : 0) - (keys.Contains('a') ? 1 : 0);
    if (line.Contains("esc")) Input.keysDown.Add(KeyCode.Escape);
    PlayerLoop.Run(50);

    Transform t = boat.transform, hull = boat.leanObject;
    // Heading is the angle from +z toward +x, so facing +x prints 90; pitch is positive when the
    // hull's nose dips.
    Console.WriteLine($"t={Time.realtimeSinceStartup:F0}s title={ui.inTitle} menu={ui.inMenu} control={boat.controllable}"
        + $" boat={t.position} heading={MathF.Atan2(t.forward.x, t.forward.z) * 180 / MathF.PI:F0}"
        + $" speed={t.GetComponent<Rigidbody>().velocity.magnitude:F2} lean=(pitch {-MathF.Asin(hull.forward.y) * 180 / MathF.PI:F1}, roll {MathF.Asin(hull.right.y) * 180 / MathF.PI:F1})"
        + $" camera={followCam.transform.position} mirror={mirrorCam.transform.position} sea={water.transform.position}"
        + $" cows={herd.transform.childCount} cow1z={herd.transform.GetChild(0).position.z:F2}"
        + $" ripple={(rippleMaker.GetComponent<MeshRenderer>().enabled ? "shown" : "hidden")}");
}
