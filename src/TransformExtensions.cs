using UnityEngine;

/// <summary>
/// Extensions to Transform
/// </summary>
public static class TransformExtensions
{
	#region Position

	/// <summary>
	/// Gets the position.
	/// </summary>
	/// <returns>The position.</returns>
	/// <param name="tf">Tf.</param>
	public static Vector3 GetPosition(this Transform tf){
		return tf.position;
	}

	/// <summary>
	/// Gets the position x.
	/// </summary>
	/// <returns>The position x.</returns>
	/// <param name="tf">Tf.</param>
	public static float GetPosX(this Transform tf){
		return tf.position.x;
	}

	/// <summary>
	/// Gets the position y.
	/// </summary>
	/// <returns>The position y.</returns>
	/// <param name="tf">Tf.</param>
	public static float GetPosY(this Transform tf){
		return tf.position.y;
	}
	
	/// <summary>
	/// Gets the local position y.
	/// </summary>
	/// <returns>The local position y.</returns>
	/// <param name="tf">Tf.</param>
	public static float GetLocalPosY(this Transform tf){
		return tf.localPosition.y;
	}

	/// <summary>
	/// Sets the position.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="pos">Position.</param>
	/// <param name="space">Space.</param>
	public static void SetPosition(this Transform tf, Vector3 pos, Space space = Space.World){
		if(space == Space.World){
			tf.position = pos;
		}else{
			tf.localPosition = pos;
		}
	}

	/// <summary>
	/// Sets world position. z defaults to 0, so leaving it out moves the object to z = 0 rather
	/// than keeping its depth.
	/// </summary>
	public static void SetPosition(this Transform tf, float x, float y, float z = 0)
	{
		Vector3 pos = tf.position;
		pos.x = x;
		pos.y = y;
		pos.z = z;
		tf.position = pos;
	}

	/// <summary>
	/// Sets the position x.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="x">The x coordinate.</param>
	public static void SetX(this Transform tf, float x){
		// World space; SetLocalY is the localPosition counterpart.
		Vector3 pos = tf.position;
		pos.x = x;
		tf.position = pos;
	}

	/// <summary>
	/// Sets the position y.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="y">The y coordinate.</param>
	public static void SetY(this Transform tf, float y){
		Vector3 pos = tf.position;
		pos.y = y;
		tf.position = pos;
	}

	/// <summary>
	/// Sets the local position.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="pos">Position.</param>
	public static void SetLocalPosition(this Transform tf, Vector3 pos){
		tf.localPosition = pos;
	}

	/// <summary>
	/// Sets the local position y.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="y">The y coordinate.</param>
	public static void SetLocalY(this Transform tf, float y){
		Vector3 pos = tf.localPosition;
		pos.y = y;
		tf.localPosition = pos;
	}
	
	/// <summary>
	/// Sets the local position z.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="z">The z coordinate.</param>
	public static void SetLocalZ(this Transform tf, float z){
		Vector3 pos = tf.localPosition;
		pos.z = z;
		tf.localPosition = pos;
	}
	
	#endregion

	#region Scale
	/// <summary>
	/// Gets the scale.
	/// </summary>
	/// <returns>The scale.</returns>
	/// <param name="tf">Tf.</param>
	public static Vector3 GetScale(this Transform tf){
		return tf.localScale;
	}
	
	/// <summary>
	/// Gets the scale x.
	/// </summary>
	/// <returns>The scale x.</returns>
	/// <param name="tf">Tf.</param>
	public static float GetScaleX(this Transform tf){
		return tf.localScale.x;
	}

	/// <summary>
	/// Gets the scale y.
	/// </summary>
	/// <returns>The scale y.</returns>
	/// <param name="tf">Tf.</param>
	public static float GetScaleY(this Transform tf){
		return tf.localScale.y;
	}

	/// <summary>
	/// Sets the scale.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="scale">Scale.</param>
	public static void SetScale(this Transform tf, float scale){
		// Uniform scale: SetScale(2) gives (2, 2, 2).
		tf.localScale = Vector3.one * scale;
	}

	/// <summary>
	/// Sets the scale.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="scale">Scale.</param>
	public static void SetScale(this Transform tf, Vector3 scale){
		tf.localScale = scale;
	}

	/// <summary>
	/// Sets the scale x.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="x">The x coordinate.</param>
	public static void SetScaleX(this Transform tf, float x){
		Vector3 scale = tf.localScale;
		scale.x = x;
		tf.localScale = scale;
	}
	
	/// <summary>
	/// Sets the scale y.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="y">The y coordinate.</param>
	public static void SetScaleY(this Transform tf, float y){
		Vector3 scale = tf.localScale;
		scale.y = y;
		tf.localScale = scale;
	}

	/// <summary>
	/// Sets the scale.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	public static void SetScale(this Transform tf, float x, float y){
		// The z scale is always reset to 1.
		tf.localScale = new Vector3(x, y, 1);
	}

	#endregion

	#region Rotation
	/// <summary>
	/// Gets the rotation.
	/// </summary>
	/// <returns>The rotation.</returns>
	/// <param name="tf">Tf.</param>
	public static Vector3 GetRotation(this Transform tf){
		// World-space angles, each in [0, 360).
		return tf.rotation.eulerAngles;
	}

	/// <summary>
	/// Sets the rotation.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="rot">Rot.</param>
	/// <param name="space">Space.</param>
	public static void SetRotation(this Transform tf, Vector3 rot, Space space = Space.World){
		// Defaults to world space; only Space.Self writes localRotation.
		if(space == Space.Self){
			tf.localRotation = Quaternion.Euler(rot);
		}else{
			tf.rotation = Quaternion.Euler(rot);
		}
	}

	/// <summary>
	/// Gets the rotation2 d.
	/// </summary>
	/// <returns>The rotation2 d.</returns>
	/// <param name="tf">Tf.</param>
	/// <param name="space">Space.</param>
	public static float GetRotation2D(this Transform tf, Space space = Space.World){
		float rot;
		if(space == Space.World){
			rot = tf.rotation.eulerAngles.z;
		}else{
			rot = tf.localRotation.eulerAngles.z;
		}

		// Maps the angle into [-180, 180): 270 becomes -90 and 180 becomes -180.
		if(rot >= 180){
			rot = rot - 360f;
		}

		return rot;
	}

	/// <summary>
	/// Sets the rotation2 d.
	/// </summary>
	/// <param name="tf">Tf.</param>
	/// <param name="rot">Rot.</param>
	/// <param name="space">Space.</param>
	public static void SetRotation2D(this Transform tf, float rot, Space space = Space.World){
		if(space == Space.Self){
			// Replaces the whole rotation with one about z, so any x or y tilt is lost.
			tf.localRotation = Quaternion.Euler(Vector3.forward * rot);
		}else{
			tf.rotation = Quaternion.Euler(Vector3.forward * rot);
		}
	}
	#endregion

	
}
