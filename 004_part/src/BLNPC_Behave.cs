/*
 * Classifies behaviour ids as actions or decorators by numeric range, and converts between
 * TreeType and its one concrete tree class.
 */
using System;
using Behave.Runtime;

#pragma warning disable CS0219 //local variable assigned but never used
#pragma warning disable CS0414 //private field assigned but never used

public class BLNPC_Behave {

    public enum ActionType {
        Idle = 1, //idle
        Fight = 2, //fight
        Dead = 3, //dead
        Defence = 4, //defence
        Unknown = 5,
    }

    public enum ContextType {
        Unknown = 0,
    }

    public enum DecoratorType {
        Unknown = 6,
    }

    public enum PriorityType {
        Unknown = 0,
    }

    public enum TreeType {
        NPC_NPC_Behave = 0,
        Unknown = 1,
    }

    /// <summary>
    /// Ids 1 to 5 are the ActionType values; id 6, DecoratorType.Unknown, is the only decorator.
    /// </summary>
    public static bool IsAction(int id) { return 1 <= id && id <= 5; }
    public static bool IsDecorator(int id) { return 6 <= id && id <= 6; }

    public static Tree InstantiateTree(TreeType treeType, IAgent agent) {
        switch(treeType) {
        case TreeType.NPC_NPC_Behave: return new BTNPC_BehaveC0T0(agent);
        }
        // Any other type, including Unknown, returns null.
        return null;
    }

    public static TreeType Type(Tree tree) {
        // A null tree or any other subclass reports Unknown.
        if (tree is BTNPC_BehaveC0T0) return TreeType.NPC_NPC_Behave;
        return TreeType.Unknown;
    }
}
