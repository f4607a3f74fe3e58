/*
 * An asset bundling a mesh, its materials, a height and placement offsets. By default the scale is
 * unchanged and the position is raised by half a unit.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Enviroment", menuName = "Custom Enviroment")]
public class CustomEnviroment : ScriptableObject
{
    public Mesh mesh;
    public Material[] material;
    public int height;

    [Header("the editor scale first, ", order = 0)]
    [Header("than changes the position!", order = 1)]
    public Vector3 offsetScale = new Vector3(1, 1, 1);
    public Vector3 offsetPosition = new Vector3(0, 0.5f, 0);
}
