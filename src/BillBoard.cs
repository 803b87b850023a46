using UnityEngine;

public class BillBoard : MonoBehaviour {
	private Transform m_tran;
	private Camera billBoardCamera;

	// Use this for initialization
	void Start () {
		m_tran = transform;
		// The camera is read once here, so a later change of mainCamera is not picked up.
		billBoardCamera = CameraManager.instance.mainCamera;
	}

	// Update is called once per frame
	void Update () {
		if (billBoardCamera)
		{
			Vector3 v = billBoardCamera.transform.position - m_tran.position;
			// Points forward away from the camera, so a face on the -Z side turns toward it.
			m_tran.LookAt(m_tran.position - v);
		}
	}
}
