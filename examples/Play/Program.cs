// Does the host's part that Unity would do: builds the scenes, feeds the input script from standard input, runs the frames.
Scenes.Start();
// Each line's frames all run before the next line is read, and the end of input stops the program.
string line;
while ((line = System.Console.ReadLine()) != null) Scenes.Run(line);
