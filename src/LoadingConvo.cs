/*
 * Loads conversations from the .convo files in one folder, one entry per file line, and plays one
 * back for a set of characters. Placeholders such as "[0]" and "[1]" become participants' names,
 * and speakers take turns in participant order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class LoadingConvo
{
	public string handle;
	
	public List<string> lines;
	
	private List<Character> participants;
	private int currentLineIndex;
	
	public LoadingConvo()
	{
		lines = new List<string>();
	}
	
	public void StartConvo(List<Character> convoParticpants)
	{
		participants = new List<Character>(convoParticpants);
		
		currentLineIndex = 0;
	}
	
	public string GetCurrentLine()
	{
		string line = lines[currentLineIndex];
		
		for (int i = 0; i < participants.Count; i ++)
		{
			// Indices are replaced in order, so with participants A and B, "[1] greets [0]"
			// becomes "B greets A".
			line = line.Replace("[" + i + "]", participants[i].name);
		}
		
		return line;
	}
	
	public Character GetCurrentSpeaker()
	{
		return participants[currentLineIndex % participants.Count];
	}

    public static List<LoadingConvo> BuildConversationList(string path)
    {
        List<LoadingConvo> convo = new List<LoadingConvo>();

        string[] files = Directory.GetFiles(path);
        foreach (string file in files)
        {
            if(file.EndsWith(".convo"))
                convo.Add(ParseConversationFile(file));
        }
        
        return convo;
    }

    private static LoadingConvo ParseConversationFile(string fileName)
    {
        LoadingConvo convo = new LoadingConvo();

        // The handle is the file's name without its folder and its ".convo" suffix.
        convo.handle = Path.GetFileNameWithoutExtension(fileName);
        
        StreamReader file = new StreamReader(fileName);
        if (file == null)
        {
            Debug.LogWarning("WARNING: Attempted to parse conversation but could not find file " + fileName);
        }
        else
        {
            string line = file.ReadLine();
            // The first read is added before the null test, so an empty file yields one null line.
            do
            {
                convo.lines.Add(line);     
                line = file.ReadLine();
            }while(line != null);
        }
        
        return convo;
    }
}
