using UnityEngine;

public class FallingCharacter : BaseMono 
{
    Vector2 initialVelocity;
    float gravity;
    float previousTime;
    
    void Start()
    {
        float maxTimer = 30.0f;
        
        //Garante mais randomicidade na cena, atravez de scriipts que são instanciados
        Random.seed++;
		Random.seed++;
		
		initialVelocity = new Vector2(-0.5f, 1.0f);
		
		gravity = 0.8f;

        previousTime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        float smoothness = 0.005f;

        // Real time ignores Time.timeScale, so the character keeps moving while the game is
        // paused.
        float step = Time.realtimeSinceStartup - previousTime;
        T.position += new Vector3(initialVelocity.x, initialVelocity.y, 0) * step;

        previousTime = Time.realtimeSinceStartup;
		
        // Gravity is per second, scaled by the same real-time step as the position.
        initialVelocity = initialVelocity - (Vector2.up * gravity * step);
    }
}
