/*
 * Runs the story until MoveNext returns nothing. A step that holds a non-player line is printed
 * and selected at once; otherwise the choices are listed as a numbered menu, and the typed number
 * picks one.
 */
using System;
using System.Linq;
using FictionEngine.Engine;

// Plays the Demo story from typed choices, doing the host's and the game's part.
static class Program
{
	static void Main()
	{
		Story story = new Story("Demo", 0, 4);
		IFictionObject[] next;
		while((next = story.MoveNext()).Length > 0)
		{
			IFictionObject line = next.FirstOrDefault(o => !o.isPlayerInput);
			if(line != null)
			{
				Console.WriteLine(((Punchline)line).GetText());
				story.Select(line);
				continue;
			}

			if(story.players.Length > 1)
			{
				Console.WriteLine("Player " + (story.currentPlayer + 1) + ":");
			}
			for(int i = 0; i < next.Length; i++)
			{
				Console.WriteLine("  " + (i + 1) + ". " + ((Punchline)next[i]).GetText());
			}

			int choice;
			do
			{
				Console.Write("> ");
				string input = Console.ReadLine();
				if(input == null)
				{
					return;
				}
				// A failed parse leaves choice at 0, so the prompt repeats; end of input ends the
				// run instead.
				int.TryParse(input, out choice);
			} while(choice < 1 || choice > next.Length);
			story.Select(next[choice - 1]);
		}
	}
}
