/*
 * Declares one closed, serializable matrix type per element type, each naming itself as TSuccessor
 * so InspectorMatrixInt.New and its siblings return that exact class. They add no members; all
 * storage and indexing come from the generic base.
 */
namespace Fentalia
{
    // Notice : must new a class in the near level as no generics in .Net is valid in inspector
    [System.Serializable]
    public class InspectorMatrixInt : InspectorMatrix<InspectorMatrixInt, int>{   }

	[System.Serializable]
	public class InspectorMatrixLong : InspectorMatrix<InspectorMatrixLong, long>{   }

    [System.Serializable]
    public class InspectorMatrixBool : InspectorMatrix<InspectorMatrixBool, bool>{   }
    
    [System.Serializable]
    public class InspectorMatrixFloat : InspectorMatrix<InspectorMatrixFloat, float>{   }
    
    [System.Serializable]
    public class InspectorMatrixDouble : InspectorMatrix<InspectorMatrixDouble, double>{   }
    
    /// <summary>
    /// Like other reference types, string slots start as null after New(rows, cols).
    /// </summary>
    [System.Serializable]
    public class InspectorMatrixString : InspectorMatrix<InspectorMatrixString, string>{   }
    
    [System.Serializable]
    public class InspectorMatrixVector2 : InspectorMatrix<InspectorMatrixVector2, UnityEngine.Vector2>{   }
    
    [System.Serializable]
    public class InspectorMatrixVector3 : InspectorMatrix<InspectorMatrixVector3, UnityEngine.Vector3>{   }
    
    [System.Serializable]
    public class InspectorMatrixColor : InspectorMatrix<InspectorMatrixColor, UnityEngine.Color>{   }
    
    /// <summary>
    /// Each AnimationCurve slot holds a reference, so New(rows, cols) leaves every slot null until
    /// assigned.
    /// </summary>
    [System.Serializable]
    public class InspectorMatrixAnimationCurve : InspectorMatrix<InspectorMatrixAnimationCurve, UnityEngine.AnimationCurve>{   }
    
    /// <summary>
    /// Object slots accept any Unity object; the GameObject and MonoBehaviour variants below narrow
    /// the allowed element type.
    /// </summary>
    [System.Serializable]
    public class InspectorMatrixObject : InspectorMatrix<InspectorMatrixObject, UnityEngine.Object>{   }
    
    [System.Serializable]
    public class InspectorMatrixGameObject : InspectorMatrix<InspectorMatrixGameObject, UnityEngine.GameObject>{    }
    
    [System.Serializable]
    public class InspectorMatrixMonoBehaviour : InspectorMatrix<InspectorMatrixMonoBehaviour, UnityEngine.MonoBehaviour>{    }
}
