/*
 * Walks the game through one scene in order: an orc killed by a headshot, a pegator hit in the
 * body and then the head, an orc left on a short path, the right hand at the quiver, and then the
 * sky. It prints the score, what is gone and the haptic pulses after each step.
 */
using System;
using System.Linq;
using UnityEngine;
using Valve.VR.InteractionSystem;

// Plays each of the game's jobs once in a scene built in code, printing what the scripts did.
var scene = new GameScene();
scene.Run(1);

// Gives "none" for an empty list, otherwise the count and the longest pulse in microseconds.
string pulses(Hand hand) => hand.hapticPulses.Count == 0 ? "none" : $"{hand.hapticPulses.Count}, up to {hand.hapticPulses.Max()} µs";

var orc = scene.SpawnOrc(new Vector3(0f, 0f, 20f), new Vector3(0f, 0f, 40f));
scene.Run(30);
scene.Hit(orc, headshot: true);
Console.WriteLine($"Orc headshot: score {scene.ScoreText.text}");
// 300 frames at 1/90 s each are 3.33 s of game time.
scene.Run(300);
Console.WriteLine($"Orc gone: {GameScene.Gone("Orc")}; haptic pulses on the left hand: {pulses(scene.LeftHand)}");

var pegator = scene.SpawnPegator(new Vector3(0f, 0f, 20f), new Vector3(0f, 0f, 40f));
scene.Run(30);
scene.Hit(pegator);
Console.WriteLine($"Pegator body hit: score {scene.ScoreText.text}");
scene.Run(60);
scene.Hit(pegator, headshot: true);
Console.WriteLine($"Pegator headshot: score {scene.ScoreText.text}");
scene.Run(300);
Console.WriteLine($"Pegator gone: {GameScene.Gone("Pegator")}");

scene.SpawnOrc(new Vector3(0f, 0f, 3f), new Vector3(0f, 0f, 6f));
scene.Run(60);
Console.WriteLine($"Orc walking its path: gone {GameScene.Gone("Orc")}, score {scene.ScoreText.text}");
scene.Run(300);
Console.WriteLine($"Orc escaped: gone {GameScene.Gone("Orc")}, score {scene.ScoreText.text}");

// Cleared so that the next printout shows only the pulses the quiver caused.
scene.RightHand.hapticPulses.Clear();
scene.ReachIntoQuiver();
scene.Run(10);
Console.WriteLine($"Hand in the quiver: haptic pulses {string.Join(", ", scene.RightHand.hapticPulses)}");
scene.RightHand.hapticPulses.Clear();
scene.Press(true, true);
scene.Run(1);
scene.Press(false, false);
scene.LeaveQuiver();
Console.WriteLine($"Both buttons: haptic pulses {string.Join(", ", scene.RightHand.hapticPulses)}; has an arrow: {scene.ArrowHand.HasArrow}");

Console.WriteLine($"Sky after {Time.time:0.00} s: _Rotation {RenderSettings.skybox.GetFloat("_Rotation"):0.000}, sun turned to {RenderSettings.sun.transform.eulerAngles.y:0.000}°");

// Quitting calls OnApplicationQuit on each MonoBehaviour, so the Logger prints its totals last.
Application.Quit();
