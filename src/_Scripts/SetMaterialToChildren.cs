/*
 * Assigns one material to the Renderer of this object and of every descendant, walking the
 * transform tree recursively once at start. Objects without a Renderer are skipped.
 */
using UnityEngine;

public class SetMaterialToChildren : MonoBehaviour {

    public  Material  mat;

	// Use this for initialization
	void Start () {
        SwapMat ( mat , transform );
	}

    void  SwapMat (  Material mat  , Transform transform  )  {
        if(  transform.gameObject.GetComponent < Renderer > ( )  !=  null  )
            transform.gameObject.GetComponent < Renderer > ( ).material = mat;

        foreach (  Transform child  in  transform   )  {
            SwapMat ( mat , child );
        }
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
