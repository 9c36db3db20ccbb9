/*
 * Works out which landscape cell an object's world position falls in and writes the cell's name to
 * debugTarget. When move is ticked, it reparents the object under the matching landscape object;
 * bottom meshes can first be reparented under the object named like them without the "BottomMesh_"
 * prefix.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AssignToAppropriateShardParent : MonoBehaviour
{
    public string debugTarget;
    public enum Mode {BottomMesh, Terrain, OtherObject}
    public bool move = false;
    public bool refresh = false;
    public Mode usage;
    public Vector2 fakeOffsetForTerrain = Vector2.one * 1000;


    private const int cenX = 61;
    private const int cenY = -18;

    /// <summary>
    /// Runs on every inspector change, then clears move and refresh so move acts as a one-shot
    /// button.
    /// </summary>
    void OnValidate()
    {
        Main();
        refresh = false;
        move = false;
    }
    private void Update()
    {
        if(!Application.isPlaying){
            return;
        }
        Main();
    }

    private void Main(){
        if(move && usage == Mode.BottomMesh){
            GameObject target = GameObject.Find(this.name.Replace("BottomMesh_",""));
            if(target != null){
                this.gameObject.transform.SetParent(target.transform);
            }
        }
        Vector3 pos = this.gameObject.transform.position;
        if(usage == Mode.Terrain){
            pos.x += fakeOffsetForTerrain.x;
            pos.z += fakeOffsetForTerrain.y;
        }
        Vector2 shardPos = new Vector2(pos.x ,pos.z);

        // Traced: x 10000 and z 30000 give cell (62, -17). The remainders 10000 and |-45000| fall
        // in 12500-wide steps 0 and 3, so subsection is 0 + 3 × 4 = 12 and the name is
        // "p62_n17_12".
        shardPos.x = Mathf.Round(((shardPos.x - 25000 + 50000) / 50000) + cenX);
        shardPos.y = Mathf.Round(((shardPos.y + 25000 - 25000) / 50000) + cenY);

        float remainderX = pos.x - ((shardPos.x - cenX) * 50000 - 50000);
        float remainderY = pos.z - ((shardPos.y - cenY) * 50000 + 25000);
        remainderY = Mathf.Abs(remainderY);

        float shiftCenterX = Mathf.Floor(remainderX  / 12500);
        float shiftCenterY = Mathf.Floor(remainderY / 12500);

        int subsection = (int)(shiftCenterX + shiftCenterY * 4);

        debugTarget = GetPrefabName((int)shardPos.x, (int)shardPos.y, subsection);

        if(move){
            GameObject target = GameObject.Find("PF_Landscape_"+debugTarget);
            if(target != null){
                this.gameObject.transform.SetParent(target.transform);
            }
        }
    }

    private string GetPrefabName(int shardX,int shardY,int subsection){
        string nom = "";
		string nod = "";
		string subSide = "";
		// Zero counts as negative here and gets "n".
		if(shardX > 0){
			nom = "p";
		}else{
			nom = "n";
        }
		if(shardY > 0){
			nod = "p";
		}else{
			nod = "n";
        }
		if(subsection > -1){
			subSide = "_"+subsection;
        }
		nom += Mathf.Abs(shardX);
		nod += Mathf.Abs(shardY);
		return nom + "_" + nod + subSide;
    }
}
