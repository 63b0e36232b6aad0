/*
 * Loads an attribute icon texture from Resources and assigns it to this object's renderer
 * material, building the file name from parts set in the inspector.
 */
using System.IO;
using UnityEngine;

public class AttrIconHelper : MonoBehaviour {

	[SerializeField] string	basePath; 

	[SerializeField] string	prefix	;	
	[SerializeField] string	suffix	;	
	[SerializeField] string	fire	;	
	[SerializeField] string	water	;	
	[SerializeField] string	thunder	;	
	[SerializeField] string	dark	;	
	[SerializeField] string	light	;	

	public void	SetAttribute(int attr) {
		string attrName = string.Empty;
		// Each set bit appends its attribute name in the order fire, water, thunder, dark, light.
		// For example, attr 5 (bits 0 and 2) gives prefix + fire + thunder + suffix.
		if ((attr&(1<<0)) > 0) {
			attrName += fire;	
		}
		if ((attr&(1<<1)) > 0) {
			attrName += water;	
		}
		if ((attr&(1<<2)) > 0) {
			attrName += thunder;	
		}
		if ((attr&(1<<3)) > 0) {
			attrName += dark;	
		}
		if ((attr&(1<<4)) > 0) {
			attrName += light;	
		}
		string texname = prefix + attrName + suffix ;
		string path = Path.Combine(basePath, texname);
		this.renderer.material.mainTexture = (Texture2D)Resources.Load(path); 
	}	
}
