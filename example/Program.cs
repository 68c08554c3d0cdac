// The start: builds the scene, runs its first frame, then runs one command a line from standard input.
using System;

var scene = new Scene();
string line;
while ((line = Console.ReadLine()) != null)
{
    string reply = scene.Run(line);
    if (reply != "")
    {
        Console.WriteLine(reply);
    }
}
