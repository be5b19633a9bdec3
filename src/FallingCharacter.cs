using UnityEngine;

public class FallingCharacter : BaseMono 
{
    Vector2 velocity;
    float gravity;
    float previousTime;
    
    void Start()
    {
        float maxTimer = 30.0f;
        
        //Garante mais randomicidade na cena, atravez de scriipts que são instanciados
        Random.seed++;
		Random.seed++;
		
		velocity = new Vector2(-0.5f, 1.0f);
		
		gravity = 0.8f;

        previousTime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        float smoothness = 0.005f;

        // Real time ignores Time.timeScale, so the character keeps moving while the game is
        // paused.
        T.position += new Vector3(velocity.x, velocity.y, 0) * (Time.realtimeSinceStartup - previousTime);

        previousTime = Time.realtimeSinceStartup;
		
        // Gravity is applied once per frame, not per second. After 60 frames the y velocity is 1.0
        // - 60 * 0.8 = -47.
        velocity = velocity - (Vector2.up * gravity);
    }
}
