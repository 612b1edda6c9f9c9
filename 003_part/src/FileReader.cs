/*
 * Loads a text asset from Resources and exposes it line by line. MyFile.Open turns a mode string
 * into read and write flags and wraps the asset text in a FileContent. FileContent is its own
 * enumerator: each MoveNext reads the next line into Current until the text runs out.
 */
using System;
using System.IO;
using System.Collections;
using MiniJSON;

internal class FileContent : IEnumerator, IEnumerable
{
	private bool m_IsRead;
	private bool m_IsWrite;
    private string m_EnumeratorString;
    private StringReader m_StreamReader;

    public FileContent(StringReader stream, bool isRead=true, bool isWrite=false)
	{
		m_StreamReader = stream;
		m_IsRead = isRead;
		m_IsWrite = isWrite;
		m_EnumeratorString = null;
	}

	public IEnumerator GetEnumerator()
	{
		return this;
	}

	public bool MoveNext()
	{
		// ReadLine returns null at the end of the text, and that ends a foreach.
		m_EnumeratorString = ReadLine();
		if( m_EnumeratorString == null)
			return false;
		return true;
    }

    public Object Current
    {
        get
        {
            return m_EnumeratorString;
        }
    }

	public void Reset()
	{
        m_StreamReader = new StringReader(m_StreamReader.ToString());
		m_EnumeratorString = null;
	}
	
	public void Close()
	{
		m_StreamReader = null;
	}

	public string ReadLine()
	{
		return m_StreamReader.ReadLine();
	}

	public bool WriteLine(string line)
	{
		return false;
	}
}

internal class MyFile : Singleton<MyFile>
{
	private MyFile() { }

	public FileContent Open(string filename, string filemode="r", bool isCreated=false)
	{
		bool isRead = false;
		// Mode letters are searched for anywhere in the string: "rw" sets both flags, and a string
		// with neither letter falls back to read.
		if (filemode.IndexOf("r") != -1)
			isRead = true;
		
		bool isWrite = false;
		if (filemode.IndexOf("w") != -1)
			isWrite = true;

		if (!isRead && !isWrite)
			isRead = true;

        UnityEngine.TextAsset file = UnityEngine.Resources.Load(filename) as UnityEngine.TextAsset;
        // A missing asset, or an asset that is not a TextAsset, gives null.
        if (file == null) return null;

        StringReader stream = new StringReader(file.text);

        FileContent fc = new FileContent(stream, isRead, isWrite);
        return fc;
	}
}
