/*
 * Tints a UI graphic's vertices with a two-colour gradient along one axis. The public
 * ModifyVertices picks the x or y coordinate through a delegate. The private overload then finds
 * the lowest and highest value on that axis and blends each vertex between the two colours by
 * where it sits in that range. The flip flag swaps which end gets which colour. SetColours stores
 * new colours and marks the cached Graphic's vertices dirty so the gradient is rebuilt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public  class GradientImageVertexEffect : BaseVertexEffect
{
    public enum Direction
    {
        Vertical,
        Horizontal
    };
    [SerializeField]
    private Direction direction;
    [SerializeField]
    private Color32 StartColour = Color.white;
    [SerializeField]
    private Color32 EndColour = Color.black;
	[SerializeField]
	private bool flip;

    /// <summary>
    /// Graphic on the same GameObject, looked up lazily by CacheGraphicComponent and used only to
    /// request a vertex rebuild.
    /// </summary>
    private Graphic img = null;

    public override void ModifyVertices(List<UIVertex> vertexList)
    {
        // While the effect is inactive the vertices keep the colours they already have.
        if (!IsActive())
        {
            return;
        }

        if (direction == Direction.Horizontal)
        {
            ModifyVertices(vertexList, delegate(Vector2 v) { return v.x; });
        }
        else
        {
            ModifyVertices(vertexList, delegate(Vector2 v) { return v.y; });
        }
    }

    public void SetColours(Color32 startColour, Color32 endColour)
    {
        //Store the start / end colours
        StartColour = startColour;
        EndColour = endColour;
        //Refresh the cache
        CacheGraphicComponent();
        //If we have an valid image then refresh its vertices
        if (img != null)
        {
            img.SetVerticesDirty();
        }
    }
        // Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		CacheGraphicComponent();
	}

	/// <summary>
	/// Only calls GetComponent while the cache is still null, so SetColours can call this on every
	/// change without repeating the lookup.
	/// </summary>
	private void CacheGraphicComponent() {
		if(img == null){
			img = GetComponent<Graphic>();
		}
	}


    private void ModifyVertices(List<UIVertex> vertexList, Func<Vector2, float> scalar)
    {
        if (vertexList == null || vertexList.Count == 0)
        {
            return;
        }

        // Two colour stops: index 0 is the low end of the axis and index 1 the high end, unless
        // flip reverses them.
        var buckets = new Color32[] { StartColour, EndColour };

		if (flip)
		{
			buckets[0] = EndColour;
			buckets[1] = StartColour;
		}

        var count = vertexList.Count;
        var bottomY = scalar(vertexList[0].position);
        var topY = scalar(vertexList[0].position);

        // The else-if is enough because topY and bottomY start equal, so any value above topY
        // cannot also be below bottomY.
        for (var i = 1; i < count; i++)
        {
            var y = scalar(vertexList[i].position);
            if (y > topY)
            {
                topY = y;
            }
            else if (y < bottomY)
            {
                bottomY = y;
            }
        }

        var height = topY - bottomY;
        var bucketCount = buckets.Length;
        // With two stops the divisor is 1, so bucketHeight equals the full span; for vertices
        // spanning 0 to 100, bucketHeight is 100.
        var bucketHeight = height / (bucketCount - 1);

        // Color each of our vertices.
        for (var i = 0; i < count; ++i)
        {
            var vertex = vertexList[i];

            var bucketFloat = scalar(vertex.position) - bottomY;
            // For y = 50 in that range: 50 / 100 floors to 0, next is 1, and the blend factor is
            // (50 % 100) / 100 = 0.5, halfway. For y = 100: floor gives 1, next clamps to 1, so
            // the vertex gets the end colour exactly.
            var bucketIndex = Mathf.Clamp(Mathf.FloorToInt(bucketFloat / bucketHeight), 0, bucketCount - 1);
            var nextBucket = Mathf.Clamp(bucketIndex + 1, 0, bucketCount - 1);

            vertex.color = Color32.Lerp(buckets[bucketIndex], buckets[nextBucket], (bucketFloat % bucketHeight) / bucketHeight);
            vertexList[i] = vertex;
        }
    }
}
