/*
 * Spins a wheel at full speed while Grounded and slows it by Aceleracao each physics step once it
 * is airborne.
 */
using UnityEngine;

public class RodaRoda : MonoBehaviour {

	public float VelocidadeMaxima;
	public float Aceleracao;
	private float _velocidade;
	public bool Grounded;
	void FixedUpdate(){

		if(Grounded)
		{
			_velocidade = VelocidadeMaxima;
		}
		else if(_velocidade > 0)
		{
			_velocidade -= Aceleracao;
		}

		this.transform.Rotate(Vector3.forward * -_velocidade);


		
	}
}
