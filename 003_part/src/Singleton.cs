/*
 * Builds one T per closed type on the first instance() call, rechecking null inside the lock so
 * concurrent first calls create only one.
 */
using System;
using System.Reflection;

public class Singleton<T> where T : class
{
	private static T m_Instance;

	public Singleton()
	{
	}

	private static object m_InitLock=new object();

	public static T instance ()
	{
		if(m_Instance==null)
		{
			createInstance();
		}

		return m_Instance;
	}


	private static void createInstance ()
	{
		lock(m_InitLock)
		{
			if(m_Instance==null)
			{
				Type type=typeof(T);

				ConstructorInfo[] ctors=type.GetConstructors();
				// GetConstructors lists public constructors only, so T must declare none;
				// Activator then calls its nonpublic one.
				if(ctors.Length>0)
				{
					throw new InvalidOperationException(string.Format("{0} has at least one accesible ctor making it impossible to enforce singleton behaviour",type.Name));
				}

				m_Instance=(T)Activator.CreateInstance(type,true);
			}
		}
	}
}
