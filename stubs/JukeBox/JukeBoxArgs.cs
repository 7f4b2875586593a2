// Stand-in for the JukeBox plug-in's event arguments (CorruptedSmileStudio.JukeBox): the title of the track that
// has started.
using System;

namespace CorruptedSmileStudio.JukeBox
{
	public class JukeBoxArgs : EventArgs
	{
		public string title;

		public JukeBoxArgs(string title)
		{
			this.title = title;
		}
	}
}
