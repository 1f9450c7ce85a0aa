/*
 * Animates one material property named attrName over playTime seconds whenever the component is
 * enabled. The flags choose the kind in the order float, colour, whole vector, then only the
 * vector's w, and only the first set flag is used. With no material assigned, the renderer's
 * shared material is used, so every object sharing it changes too. When deactivateObjectOnFinish
 * is set, the GameObject is turned off at the end.
 */
using UnityEngine;
using System.Collections;

public class PlayMaterialAttribute : MonoBehaviour
{
	public Material affectMat;
	public float playTime = 1f;
	
	public bool reverse;

    public string attrName = "_uvOffset";

	public bool _setVector;
	public Vector4 vStart;
	public Vector4 vEnd;

	public bool _setVectorX;
	public bool _setVectorY;
	public bool _setVectoyZ;
	public bool _setVectorW;
	public Vector2 vectorComponentStartToEnd;

	public bool _setFloat;
	public Vector2 floatStartToEnd = new Vector2(0f, 1f);

	public bool _setColor;
	public Color32 startColor = Color.black;
	public Color32 endColor = Color.white;

	public bool deactivateObjectOnFinish;

    IEnumerator PlayAnimationFloat()
    {
        Material mat = affectMat;
        if (mat.HasProperty(attrName))
        {
            float count = 0;
            while (count <= playTime)
            {
                // count / playTime climbs from 0 toward 1, and the loop stops once count passes
                // playTime. The last value written can therefore fall just short of
                // floatStartToEnd.y. With playTime 1 at 60 fps, about 60 frames are written.
                float lerp = count / playTime;
                mat.SetFloat(attrName, Mathf.Lerp(floatStartToEnd.x, floatStartToEnd.y, lerp));
                count += Time.deltaTime;
                yield return 0;
            }
        }
        // This runs even when the material lacks the property, so the object can still be
        // deactivated.
        if (deactivateObjectOnFinish)
        {
            gameObject.SetActive(false);
        }
        yield return 0;
    }

	IEnumerator PlayAnimationColor()
	{
		Material mat = affectMat;
		if (mat.HasProperty(attrName))
		{
			float count = 0;
			while (count <= playTime)
			{
				float lerp = count / playTime;
				mat.SetColor(attrName, Color32.Lerp(startColor, endColor, lerp));
				count += Time.deltaTime;
				yield return 0;
			}
		}
		if (deactivateObjectOnFinish)
		{
			gameObject.SetActive(false);
		}
		yield return 0;
	}

    IEnumerator PlayAnimationVector()
    {
        Material mat = affectMat;
        if (mat.HasProperty(attrName))
        {
            float count = 0;
            while (count <= playTime)
            {
                float lerp = count / playTime;
                mat.SetVector(attrName, Vector4.Lerp(vStart, vEnd, lerp));
                count += Time.deltaTime;
                yield return 0;
            }
        }
        if (deactivateObjectOnFinish)
        {
            gameObject.SetActive(false);
        }
        yield return 0;
    }

	IEnumerator PlayAnimationVectorW()
	{
		Material mat = affectMat;
		if (mat.HasProperty(attrName))
		{
			float count = 0;
			// The loop starts from the material's current vector, so x, y and z keep their values
			// and only w is animated.
			Vector4 nVecS = mat.GetVector (attrName);
			while (count <= playTime)
			{
				float lerp = count / playTime;
				nVecS.w = Mathf.Lerp(vectorComponentStartToEnd.x, vectorComponentStartToEnd.y, lerp);
				mat.SetVector(attrName, nVecS);
				count += Time.deltaTime;
				yield return 0;
			}
		}
		if (deactivateObjectOnFinish)
		{
			gameObject.SetActive(false);
		}
		yield return 0;
	}


    public void Play()
    {
        if (!affectMat)
        {
            affectMat = gameObject.renderer.sharedMaterial;
        }

        if (_setFloat)
        {
            StartCoroutine(PlayAnimationFloat());
        }
		else if(_setColor)
		{
			StartCoroutine(PlayAnimationColor());
		}
        else
            if (_setVector)
            {
                StartCoroutine(PlayAnimationVector());
            }
            else if (_setVectorW)
            {
                StartCoroutine(PlayAnimationVectorW());
            }
        // The component switches itself off after starting, so enabling it again runs Play again.
        // The running coroutine continues meanwhile.
        enabled = false;
    }
	
	void OnEnable()
	{
		Play ();
	}
}
