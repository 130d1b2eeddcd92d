/*
 * Moves a sailor piece across a grid map of the treasure island and shows arrows for how far it
 * can go in its current direction. A second component runs one job check shortly after it wakes.
 * IslandSailor keeps the map position posM in step with the world position and sets the height
 * from a downward raycast. The move flag blocks turning, digging and new moves while a walk runs.
 */
using UnityEngine;

[System.Serializable]
public class IslandSailor : MonoBehaviour
{
    public GameObject arrowPrefab;

    bool move;

    public System.Collections.IEnumerator  Start (){
		// The prefab itself fills slot 0, detached and hidden first, so all 15 clones start
		// hidden.
		arrows=new GameObject[16];
		arrowPrefab.SetActive(false);
		arrowPrefab.transform.parent=null;
		arrows[0]=arrowPrefab;
		for(int i=1;i<16;i++)
			arrows[i]=(GameObject)Instantiate(arrowPrefab,Vector3.zero,arrowPrefab.transform.rotation);
		yield return null;
		
			
		
		posM=TreasureIsland.start;
		transform.position=TreasureIsland.Map2World(posM);
		// Any direction other than the default (0,0,1) makes UpdateDir draw the arrows, since an
		// equal one returns early.
		UpdateDir(new Vector3(1,0,0));
		UpdateH();
	}

 

    
    public Vector3 posM;
   
	public GameObject character;
	

    public System.Collections.IEnumerator Move(Vector3 d){
		if (move)
			yield break;
		ClearArrows();
		dir.y=0;
		// MoveTime gives how many map cells can be walked along dir. Below 1 there is no move, and
		// only the arrows are redrawn.
		float time=TreasureIsland.MoveTime(TreasureIsland.World2Map(transform.position), dir);
		
		if(time>=1){
			// posM jumps to the destination at once, so the loop only animates and the end snaps
			// to it.
			posM+=dir*time;
			move=true;
			transform.LookAt(transform.position+dir);
			character.SendMessage("Walk");
			
			float walkSpeed=1.3f;
			while(time>0){
				transform.position+=dir*Time.deltaTime*TreasureIsland.scale*walkSpeed;
				// Time counts down in cells, so at walkSpeed 1.3 a 3-cell move takes about 2.3
				// seconds.
				time-=Time.deltaTime*walkSpeed;
				UpdateH();
				yield return null;
			}
			transform.position=TreasureIsland.Map2World(posM);
			transform.LookAt(transform.position+dir);
			UpdateH();
            character.SendMessage("Stop");
			move=false;
		}
		UpdateArrows();
	}
	
	public void UpdateH(){
		float h=GetH (transform.position);
		Vector3 pos= transform.position;
		pos.y= h;
		transform.position=pos;
	}
	
	public float GetH(Vector3 pos){
		RaycastHit hit=new RaycastHit();
		// Casts 250 units down from 200 above, so a miss gives height 0.
		if (Physics.Raycast(pos+Vector3.up*200, -Vector3.up,out hit, 250)){
			return hit.point.y;
		}
		return 0;
	}
	
	public void Restart(){
		posM=TreasureIsland.start;
		transform.position=TreasureIsland.Map2World(posM);
		UpdateH();
		UpdateArrows();
	}
   

    
   
    public void  Dig (){
		if (move) return;
		TreasureIsland.Dig(posM);
	}
	
	Vector3 dir=new Vector3(0,0,1);

	public void  UpdateDir (Vector3 d){
		if (move) return;
		if(dir==d)
            return;
		dir=d;
		UpdateArrows();
	}
	GameObject[] arrows;
	
	public void  ClearArrows (){
		
		foreach(GameObject arrow in arrows){
			arrow.SetActive(false);
		}
	}

	public void UpdateArrows (){
		ClearArrows();
		int maxDist=TreasureIsland.MoveTime(TreasureIsland.World2Map(transform.position), dir);
		for(int i=0;i<maxDist;i++){
			GameObject arrow=arrows[i];
			arrow.SetActive(true);
			Vector3 pos=transform.position+dir*(i+1)*TreasureIsland.scale;
			pos.y=GetH(pos)+0.5f;
			arrow.transform.position=pos;
		}
		
			
	}

	
	public void  Update (){
		// The dot is zero when facing along dir, so turning slows as the sailor aligns.
		float rot=Vector3.Dot(transform.right,dir);
		transform.Rotate(0,rot*Time.deltaTime*360,0);
	}
}

[System.Serializable]
public class Job_Button : MonoBehaviour
{
	public GameObject windowEnd;
	public TextMesh textEnd;
	
    public void Awake()
    {
		time=Time.time+0.2f;
	}
	float time=0;
	public void Update()
    {
		if(time<Time.time){
			if(IngameUI.IsVisible()){
				if(!Player.IsInTown()){
					Destroy(gameObject);
				}
				else if(Map.GetLocation(Player.area).hiddenTown){
					Destroy(gameObject);
				}
				else if(Player.job.Has()){
					// A job is only checked in an area other than its start. Check fills textEnd
					// before the end window shows.
					if(Player.job.startArea!=Player.area){
						if(Player.job.Check(textEnd)){
							IngameUI.Hide();
							windowEnd.SetActive(true);
							Destroy(gameObject);
						}
					}
				}
			}
			// The component removes itself after its one check, whether or not the object was
			// destroyed.
			Destroy(this);
		}
	}
}
