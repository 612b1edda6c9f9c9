using UnityEngine;
using System.Collections.Generic;

public class Functor {
    private CallableFunction m_Func = null; //欲包裝的函數
    private List<object> m_Args = null; //函數的參數
		
    //初始化：在此包裝函數
    public Functor(CallableFunction func, params object[] args) {
		m_Func=func;
		m_Args = new List<object>(args);
	}

    //呼叫：執行包裝的函數
    public object call(params object[] args) {
		// Call arguments are appended to a copy of the stored list, so each call passes only the
		// bound arguments and its own.
		List<object> callArgs = new List<object>(m_Args);
		callArgs.AddRange(args);
		                
        return m_Func(callArgs.ToArray());
    }
}
