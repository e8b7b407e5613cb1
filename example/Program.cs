// The start: builds the scene for the platform given (pc, android or ios) and runs the commands
// read from standard input, one per line.
var host = new Host(args.Length > 0 ? args[0] : "pc");
for (string line; (line = System.Console.ReadLine()) != null;)
{
    host.Run(line);
}
