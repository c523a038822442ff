using System.Collections.Generic;
using UnityEngine;

public class MeshData
{
    // Containers for each vertex and triangle
    public List<Vector3> vertices = new List<Vector3>();
    public List<int> triangles = new List<int>();

    //Constructor
    public MeshData()
    {
    }

    //Add vertex to built mesh
    //Takes Coordinates
    public void AddVertex(float x, float y, float z)
    {
        vertices.Add(new Vector3(x, y, z));
    }

    //Takes Vector3
    public void AddVertex(Vector3 vertex)
    {
        vertices.Add(vertex);
    }

    public void AddTriangle(int triangle)
    {
        triangles.Add(triangle);
    }

    //Assign Triangles for each block as it is generated
    //Assumes that for each new face mesh there are 4 new vertex points
    public void AddQuadTriangles()
    {
        triangles.Add(vertices.Count - 4);
        triangles.Add(vertices.Count - 3);
        triangles.Add(vertices.Count - 2);

        triangles.Add(vertices.Count - 4);
        triangles.Add(vertices.Count - 2);
        triangles.Add(vertices.Count - 1);
    }

}
