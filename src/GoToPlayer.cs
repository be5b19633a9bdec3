/*
 * Moves toward the object tagged Player at a constant GEMS_TO_PLAYER_SPEED units per second along
 * the normalized direction, and finds the player by tag again whenever the reference is null or
 * destroyed.
 */
using UnityEngine;

public class GoToPlayer : BaseMono
{
    private Transform _target;
    
    private void Start()
    {
        _target = GameObject.FindGameObjectWithTag("Player").transform;
    }
    
    private void Update()
    {
        if (T && _target)
            T.position += (_target.position  - T.position).normalized * Time.deltaTime * Controller.GEMS_TO_PLAYER_SPEED;
        else if (!_target)
            _target = GameObject.FindGameObjectWithTag("Player").transform;
    }
}
