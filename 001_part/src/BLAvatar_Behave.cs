/// <summary>
/// Maps the behaviour-tree enums to runtime trees and ids: InstantiateTree builds the tree class
/// for a TreeType, and Type maps a tree back to its TreeType, a round trip for the one known tree.
/// </summary>
public class BLAvatar_Behave {
    public enum ActionType:int {
        Dead = 1,
        OnBattle = 2,
        New_action = 3,
        Unknown = 4,
    }
    
    public enum ContextType:int {
        Unknown = 0,
    }
    
    public enum DecoratorType:int {
        Unknown = 5,
    }
    
    public enum PriorityType:int {
        Unknown = 0,
    }
    
    public enum TreeType:int {
        Player_Player_Behave = 0,
        Unknown = 1,
    }
    
    public static Behave.Runtime.Tree InstantiateTree(BLAvatar_Behave.TreeType treeType, Behave.Runtime.IAgent agent) {
        BLAvatar_Behave.TreeType typeSwitchExpression = treeType;
        switch (typeSwitchExpression) {
            case BLAvatar_Behave.TreeType.Player_Player_Behave:
                return new BTAvatar_BehaveC0T0(agent);
        }
        // Every other type, Unknown included, yields null, so callers must check the result.
        return null;
    }
    
    public static BLAvatar_Behave.TreeType Type(Behave.Runtime.Tree tree) {
        if ((tree is BTAvatar_BehaveC0T0)) {
            return BLAvatar_Behave.TreeType.Player_Player_Behave;
        }
        // Any other tree, or null, maps to Unknown.
        return BLAvatar_Behave.TreeType.Unknown;
    }
    
    public static bool IsAction(int id) {
        // This matches ActionType's values 1 to 4 inclusive, so 4 (Unknown) counts as an action
        // and 5 does not.
        return ((id >= 1) 
                    && (id <= 4));
    }
    
    public static bool IsDecorator(int id) {
        // Only 5 passes, the one DecoratorType value.
        return ((id >= 5) 
                    && (id <= 5));
    }
}
