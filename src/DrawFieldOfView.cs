/*
 * Builds a flat fan-shaped mesh on the local XZ plane and assigns it, with the serialized
 * material, to this object's MeshFilter and Renderer. CreateMesh calls InitMesh to make a fresh
 * mesh, then fills the vertex, triangle and UV arrays of four quads. Together the quads cover the
 * arc from -angle to +angle between radius min and radius max.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class DrawFieldOfView : MonoBehaviour 
{
    Mesh mesh;

    [SerializeField]
    Material material;

    [SerializeField]
    float angle_fov;
    [SerializeField]
    float dist_min;
    [SerializeField]
    float dist_max;

	void InitMesh(int quality)
	{
		// Each call makes a new Mesh. Its normals all point up (+Y), and the UVs set here are
		// replaced by CreateMesh.
		mesh = new Mesh();
		mesh.vertices = new Vector3[4 * quality];
		mesh.triangles = new int[6 * quality];
        Vector3[] normals = new Vector3[4 * quality];
		Vector2[] uv = new Vector2[4 * quality];
		for (int i=0; i < uv.Length; i++) 
		{
			uv [i] = new Vector2 (0, 0);
		}
		for (int i = 0; i < normals.Length; i++) 
		{
			normals [i] = new Vector3 (0, 1, 0);
		}
		mesh.uv = uv;
		mesh.normals = normals;

	}
	/* 扇形メッシュ生成 */
	/*
	 (0 --- 1)
	 |       |
	 (2 --- 3)
	 */
	public void CreateMesh(float angle, float min, float max)
	{
        // The sweep is twice angle wide and is split into quality quads: an angle of 30 gives -30
        // to 30 in four 15-degree steps.
        var quality = 4;
        InitMesh(quality);

		// 当前角度
		float cal_angle = 0.0f;
		// 初始角度
		float start_angle = cal_angle - angle;
		// 结束角度
		float end_angle = cal_angle + angle;
		// 角度间距
		float interval = (end_angle - start_angle) / quality;

		float l_angle = start_angle;
		float r_angle = start_angle + interval;

		// 四个角的临时坐标
		Vector3 now_near = Vector3.zero;
        Vector3 now_far = Vector3.zero;
        Vector3 next_near = Vector3.zero;
        Vector3 next_far = Vector3.zero;

        // 扇形的角度计算
        Vector3 [] v = new Vector3[quality*4];
        int [] tri = new int[6 * quality];
        Vector2 [] uv = new Vector2[quality*4];
        // The direction (sin, 0, cos) puts 0 degrees on +Z and positive angles toward +X. Each
        // quad's corners are its left and right directions scaled by min and by max.
        for(int i = 0 ; i < quality ; i++){
			// 当前角度向量
            Vector3 l_v = new Vector3( Mathf.Sin( Mathf.Deg2Rad * l_angle ) , 0.0f , Mathf.Cos( Mathf.Deg2Rad * l_angle ) );
			// 右边角度向量
			Vector3 r_v = new Vector3( Mathf.Sin( Mathf.Deg2Rad * r_angle ) , 0.0f , Mathf.Cos( Mathf.Deg2Rad * r_angle ) );

			// 计算四个点
            now_near = l_v * min;
            now_far  = l_v * max;
			next_near= r_v * min;
			next_far = r_v * max;

			int t_i = 4*i;	
			int f_i = 4*i + 1;
			int b_i = 4*i + 2;	
			int bf_i= 4*i + 3;
			v[t_i] = now_near;
			v[f_i] = now_far;
			v[b_i] = next_far;
			v[bf_i]= next_near;

			// The triangles (near-left, far-left, far-right) and (far-right, near-right,
			// near-left) wind clockwise as seen from above. Unity renders that as the front face,
			// which matches the up normals.
			tri [6*i] 		= t_i;
			tri [6*i + 1] 	= f_i;
			tri [6*i + 2] 	= b_i;	
			tri [6*i + 3]	= b_i;	
			tri [6*i + 4]	= bf_i;	
			tri [6*i + 5]	= t_i;	


			// u runs from 0 to 1 across the whole sweep, and v runs from 0 at the near edge to 1
			// at the far edge.
			float uv_start = (l_angle - start_angle) / ( end_angle - start_angle );
			float uv_end = (r_angle - start_angle) / ( end_angle - start_angle );
			uv [t_i] 	= new Vector2 (uv_start,0);
			uv [f_i] 	= new Vector2 (uv_start ,1);
			uv [b_i] 	= new Vector2 (uv_end,1);	
			uv [bf_i	] 	= new Vector2 (uv_end,0);

			l_angle += interval;
			r_angle += interval;
        }

        mesh.vertices = v;
        mesh.triangles = tri;
        mesh.uv = uv;

		// Replaces the filter's mesh on every call.
		GetComponent<MeshFilter>().mesh = mesh;
        GetComponent<Renderer>().material = material;
	}
}
