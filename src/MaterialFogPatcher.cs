/*
 * Every frame, in the editor as well, offsets the fog start and end of listed materials by this
 * object's world z, so the fog distances track its movement. Tile fogs also add the local z of
 * _desks.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaterialFogPatcher : MonoBehaviour
{
    [System.Serializable]
    public class Fog
    {
        public string Name;
        public Material Material;
        public float StartOrigin;
        public float EndOrigin;
    }
    
    [SerializeField] private Transform _desks;
    [SerializeField] private Fog[] _fogs;
    [SerializeField] private Fog[] _tileFogs;
    
    private int _fogStartId;
    private int _fogEndId;

    private void OnEnable()
    {
        // Property IDs are cached once here so Update avoids string lookups; Unity runs OnEnable
        // before any Update.
        _fogStartId = Shader.PropertyToID("_FogStart");
        _fogEndId = Shader.PropertyToID("_FogEnd");
    }

    private void Update()
    {
        foreach (var fog in _fogs)
        {
            fog.Material.SetFloat(_fogStartId, fog.StartOrigin - transform.position.z);
            fog.Material.SetFloat(_fogEndId, fog.EndOrigin - transform.position.z);
        }
        
        foreach (var fog in _tileFogs)
        {
            // For example, StartOrigin 10, object z 4 and desks local z 1 give 10 - 4 + 1 = 7.
            fog.Material.SetFloat(_fogStartId, fog.StartOrigin - transform.position.z + _desks.localPosition.z);
            fog.Material.SetFloat(_fogEndId, fog.EndOrigin - transform.position.z + _desks.localPosition.z);
        }
    }
}
