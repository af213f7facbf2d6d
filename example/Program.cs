using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

// The start: loads the board, then plays the gestures read from standard input, one a line, in board units:
// touch X Y | drag X1 Y1 X2 Y2 | wait S | play | exit | # a comment.
public static class Program
{
    public static void Main()
    {
        Board.Build();
        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }

            Console.WriteLine("> " + line);
            Play(line);
            bool firstPlayer = GameObject.Find("striker").GetComponent<StrickerScript>().isFirstPlayer;
            Console.WriteLine("Player 1 " + Score("Player 1") + " | Player 2 " + Score("Player 2") + " | turn: player " + (firstPlayer ? 1 : 2));
        }
    }

    private static string Score(string player)
    {
        return GameObject.Find(player).GetComponent<Text>().text;
    }

    private static void Play(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] numbers = Array.ConvertAll(words[1..], w => float.Parse(w, CultureInfo.InvariantCulture));
        switch (words[0])
        {
            case "touch":
                Touch(numbers[0], numbers[1]);
                break;
            case "drag":
                Drag(numbers[0], numbers[1], numbers[2], numbers[3]);
                break;
            case "wait":
                Engine.Run(numbers[0]);
                break;
            case "play":
                GameObject.Find("GameManager").GetComponent<GameManager>().PlayButtonPressed();
                break;
            case "exit":
                GameObject.Find("GameManager").GetComponent<GameManager>().ExitButtonPressed();
                break;
            default:
                Console.Error.WriteLine("unknown gesture: " + line);
                break;
        }
    }

    // A tap: one frame Began, one frame Ended, then the finger is lifted.
    public static void Touch(float x, float y)
    {
        TouchFrame(x, y, TouchPhase.Began);
        TouchFrame(x, y, TouchPhase.Ended);
        Engine.LiftTouch();
    }

    // Began at the first point, Moved to the second over ten frames, Ended there, then lifted.
    public static void Drag(float x1, float y1, float x2, float y2)
    {
        const int steps = 10;
        TouchFrame(x1, y1, TouchPhase.Began);
        for (int i = 1; i <= steps; i++)
        {
            TouchFrame(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps, TouchPhase.Moved);
        }
        TouchFrame(x2, y2, TouchPhase.Ended);
        Engine.LiftTouch();
    }

    // One frame with the finger at (x, y) in the given phase.
    public static void TouchFrame(float x, float y, TouchPhase phase)
    {
        Engine.SetTouch(Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f)), phase);
        Engine.Frame();
    }
}
