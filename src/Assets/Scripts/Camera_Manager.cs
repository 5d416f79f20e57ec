/*
 * Controls the scene camera shake and a darkness mask for blind mode. Awake renders the light
 * camera into a RenderTexture that the mask material uses, and scales the mask to cover the
 * screen. Set_LightMask turns blind mode on or off, and Set_Light_State counts light sources so
 * the light sprite lights on the first one and fades after the last one.
 */
using UnityEngine;
using DG;
using DG.Tweening;
using Spine.Unity;

public class Camera_Manager : MonoBehaviour {

	static private Camera_Manager instance;
	[SerializeField]
	private tk2dCamera camera;
	[SerializeField]
	private tk2dCamera light_camera;
	[SerializeField]
	private SpriteRenderer light_mask_render;
	[SerializeField]
	private GameObject  light_obj;
	[SerializeField]
	private Transform camera_trans;
	[SerializeField]
	private SpriteRenderer light_sp;
	private int light_on_count;
	static public Camera_Manager Ins(){
		return instance;
	}
	void Awake(){
		instance = this;
		RenderTexture render_texture = new RenderTexture(UI_Root.screen_width,UI_Root.screen_height, 16, RenderTextureFormat.ARGB32);
		light_camera.ScreenCamera.targetTexture = render_texture;
		// The light camera's output becomes the mask texture, so whatever it sees cuts holes in
		// the darkness.
		light_mask_render.material.SetTexture("_Mask",render_texture);
		light_mask_render.material.SetColor("mask_color",Color.black);
		// Integer division, so this is true when the width is at least the height; for example
		// 1920x1080 gives 1.
		if(Screen.width/Screen.height>0){//screen相对方型时， x占比大
			// Screen width scaled to the UI height; with a UI height of 640, 1920x1080 gives
			// 1920*640/1080 = 1137.
			int temp_width = Screen.width*UI_Root.screen_height/Screen.height;
			if( temp_width>=Define.SCREEN_WIDTH){
				light_mask_render.transform.localScale = new Vector3(100f*(temp_width+1)/Define.SCREEN_WIDTH,100,1);
			}else{
				light_mask_render.transform.localScale = new Vector3(100,100f*(UI_Root.screen_height+1)/Define.SCREEN_HEIGHT,1);
			}
		}else{
			int temp_height = Screen.height*UI_Root.screen_width/Screen.width;
			if(temp_height >= Define.SCREEN_HEIGHT){
				light_mask_render.transform.localScale = new Vector3(100,100f*(temp_height+1)/Define.SCREEN_HEIGHT,1);
			}else{
				light_mask_render.transform.localScale = new Vector3(100f*(UI_Root.screen_width+1)/Define.SCREEN_WIDTH,100,1);
			}
		}

		light_mask_render.material.SetColor("mask_color",new Color(0,0,0,0.98f));
	}

	public void Set_LightMask(bool is_blind){
		// Clears the light reference count and hides the light sprite, so a new level starts dark.
		light_on_count = 0;
		light_sp.color = new Color(0,0,0,0);
		if(is_blind){
			light_camera.gameObject.SetActive(true);
			light_mask_render.gameObject.SetActive(true);
			light_obj.SetActive(true);
		}else{
			light_camera.gameObject.SetActive(false);
			light_mask_render.gameObject.SetActive(false);
			light_obj.SetActive(false);
		}

		if(Game_Data.Ins().Fighting_Character == Define.Character.Cat){
			// The Cat character gets a lighter mask with alpha 0.85 instead of 0.98.
			light_mask_render.material.SetColor("mask_color",new Color(0,0,0,0.85f));
		}
		else{
			light_mask_render.material.SetColor("mask_color",new Color(0,0,0,0.98f));
		}
	}
	public void Shake_Screen(float last_time = 1,float power= 40,int vibrato = 20){
		// Kills any running shake and recentres first, so overlapping shakes do not leave the
		// camera offset.
		camera_trans.DOKill();
		camera_trans.localPosition = Vector3.zero;
		camera_trans.DOShakePosition(last_time,power,vibrato).OnComplete(()=>{
			camera_trans.localPosition = Vector3.zero;
		});
	}
	public void Set_Light_State(bool is_on){
		if(Game_Manager.Is_Blind){
			if(is_on){
				// Only the first active light sets the sprite to white, and it cancels any fade
				// still running.
				if(light_on_count<=0){
					light_sp.DOKill();
					light_sp.color = Color.white;
				}
				light_on_count ++;
			}else{
				light_on_count --;
				// When the last light goes off, the sprite fades to transparent over one second.
				if(light_on_count <=0){
					light_sp.DOKill();
					light_sp.DOFade(0,1);
				}
			}
		}
	}
}
