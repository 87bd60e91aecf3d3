/*
 * Runs a monster as a five-state machine. It prowls between nav nodes, stops angry on sighting the
 * player, and chases along a graph path to the node nearest where the player was last seen. It
 * attacks at close range, then cools down before prowling again. Update refreshes sight of the
 * player first, then runs only the current state's update. Each Init method sets the state,
 * animation, timers and sounds, and states change only by calling another Init. Target and
 * LastTargetPosition keep the last sighting across states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Prowler : MonoBehaviour {

    private enum EState { Prowling, Angry, Chasing, Attacking, CoolDown }
    public float WalkSpeed = 1.0f;
    public float WalkTurnSpeed = 1.0f;
    public float ChaseSpeed = 2.0f;
    public float ChaseTurnSpeed = 2.0f;
    public float SightDistance = 8.0f;
    public float SightFOV = 55.0f;
    public RandomSounds BreathSounds;
    public RandomSounds AngrySounds;
    public AudioClip AngryRoar;

    private EState State;
    private Animation meshAnimation;
    /// <summary>
    /// Seconds left in the current wait, counted down each frame: 2 for Angry, 6 for CoolDown.
    /// </summary>
    private float TimeOut;
    private NavGraph NavGraph;
    private NavNode NextNode;
    /// <summary>
    /// The node just left. Prowling avoids walking straight back to it.
    /// </summary>
    private NavNode LastNode;
    private float NextBreath;
    private bool TargetInView;
    private Transform Target;
    private Vector3 LastTargetPosition;
    private NavNode TargetNode;
    /// <summary>
    /// Remaining waypoints toward the player, ending with the target node itself.
    /// </summary>
    private Queue<NavNode> PathToTarget;
    /// <summary>
    /// Standoff distance: the monster's capsule radius plus the player's controller radius plus
    /// 0.15.
    /// </summary>
    private float MinDistanceToTarget;

	// Use this for initialization
	void Start () {
        // Init shared vars

        meshAnimation = GetComponentInChildren<Animation>();
        NavGraph = GameObject.FindWithTag(Tags.NavGraph).GetComponent<NavGraph>();

        InitProwling();
	}

    void Update()
    {
        // Sight is refreshed before the state update so every state acts on this frame's result.
        // When the player is hidden, the previous Target and LastTargetPosition stay.
        Transform TargetNew = CheckPlayerInView();
        TargetInView = TargetNew != null;
        if (TargetInView)
        {
            Target = TargetNew;
            LastTargetPosition = TargetNew.position;
        }

        if (State == EState.Prowling)
        {
            UpdateProwling();
        }
        else if (State == EState.Angry)
        {
            UpdateAngry();
        }
        else if (State == EState.Chasing)
        {
            UpdateChase();
        }
        else if (State == EState.Attacking)
        {
            UpdateAttack();
        }
        else if (State == EState.CoolDown)
        {
            UpdateCoolDown();
        }
    }

    private void InitProwling()
    {
        State = EState.Prowling;

        meshAnimation.CrossFade("ProwlEv");

        // Init move state
        Collider[] Cols = Physics.OverlapSphere(transform.position, Map.Get().TileSize.x * 0.5f);
        foreach(Collider c in Cols)
        {
            NavNode nn = c.GetComponent<NavNode>();
            if (nn != null)
            {
                NextNode = LastNode = nn;
                break;
            }
        }

        AngrySounds.Playing = false;
        BreathSounds.Playing = true;
    }

    private void UpdateProwling()
    {
        // 0.25 squared is 0.5 units, the radius at which a node counts as reached.
        if ((NextNode.transform.position - transform.position).sqrMagnitude <= 0.25f)
        {
            NavNode CurNode = NextNode;
            if (NextNode.Neighbours.Count > 0)
            {
                List<Pair<NavNode, int>> Choices = new List<Pair<NavNode,int>>();
                foreach (NavNode search in CurNode.Neighbours)
                {
                    // The node just left is skipped unless it is the only neighbour, so dead ends
                    // turn back.
                    if (search == LastNode && CurNode.Neighbours.Count > 1) continue;

                    int Weight = 100;
                    Vector3 SearchNodeDir = search.transform.position - CurNode.transform.position;
                    SearchNodeDir.Normalize();
                    float CosAngle = Vector3.Dot(transform.forward, SearchNodeDir);
                    // A cosine below -0.1 means the neighbour lies more than about 96 degrees from
                    // the monster's facing. Such nodes get weight 1 against 100 for the rest.
                    if (CosAngle < -0.1f) Weight = 1;

                    Choices.Add(new Pair<NavNode, int>(search, Weight));
                }
                NextNode = Choices.WeightedChoice();
            }

            LastNode = CurNode;
        }
        
        Vector3 Dir = NextNode.transform.position - transform.position;
        Dir.Normalize();
        transform.position += Dir * Time.deltaTime * WalkSpeed;
        // Turning eases by WalkTurnSpeed while the monster already moves straight at the node, so
        // it can walk sideways briefly on sharp turns.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(Dir, Vector3.up), Time.deltaTime * WalkTurnSpeed);

        // Check if stumbled upon player
        if (TargetInView)
        {
            InitAngry();
        }
    }

    private void InitAngry()
    {
        State = EState.Angry;

        meshAnimation.CrossFade("Idle_standing");
        // Two seconds of facing the player before the chase starts.
        TimeOut = 2.0f;

        // For example, a capsule radius of 0.5 and a controller radius of 0.4 give a standoff of
        // 1.05.
        MinDistanceToTarget = GetComponent<CapsuleCollider>().radius + Target.GetComponent<CharacterController>().radius + 0.15f;

        // Scream!
        AudioSource.PlayClipAtPoint(AngryRoar, transform.position);
        Target.GetComponent<SpookSounds>().PlayScare(true);
        Target.GetComponent<SpookSounds>().PlayIntense();
    }

    private void UpdateAngry()
    {
        // Turns toward the last seen position, so it keeps facing that spot even if the player
        // ducks out of view.
        Vector3 TargetDir = (LastTargetPosition - transform.position);
        TargetDir.Normalize();
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(TargetDir, Vector3.up), Time.deltaTime * WalkTurnSpeed);

        TimeOut -= Time.deltaTime;
        if (TimeOut <= 0.0f)
        {
            InitChase();
        }
    }


    private void InitChase()
    {
        State = EState.Chasing;

        meshAnimation.CrossFade("gallop");

        // Clearing TargetNode forces a fresh path search on the first chase frame.
        TargetNode = null;

        AngrySounds.Playing = true;
        BreathSounds.Playing = false;
    }

    private void UpdateChase()
    {
        Target.GetComponent<SpookSounds>().PlayIntense();

        // Check to see if we need to calc new path
        NavNode CurTarget = GetClosestNode(LastTargetPosition);
        // A new path is searched only when the node nearest the last sighting changes, compared by
        // name.
        if (TargetNode == null || CurTarget.name != TargetNode.name)
        {
            TargetNode = CurTarget;
            // The search starts from the node currently being walked to, so the monster keeps its
            // heading. With no path found, it goes straight to attacking.
            PathToTarget = NavGraph.SearchPath(NextNode, TargetNode);
            if (PathToTarget == null)
            {
                InitAttack();
                return;
            }

            // Add target at the end of the queue
            PathToTarget.Enqueue(CurTarget);
            NextNode = PathToTarget.Dequeue();
        }

        // Update path movement
        if ((NextNode.transform.position - transform.position).sqrMagnitude <= 0.25f)
        {
            LastNode = NextNode;
            if (PathToTarget.Count > 0)
            {
                NextNode = PathToTarget.Dequeue();
            }
            else
            {
                // Reached player, close enough
                InitAttack();
                return;
            }
        }

        // Do movement and angle interpolation
        Vector3 Dir = NextNode.transform.position - transform.position;
        Dir.Normalize();
        transform.position += Dir * Time.deltaTime * ChaseSpeed;
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(Dir, Vector3.up), Time.deltaTime * ChaseTurnSpeed);

        // Check if close enough to target
        Vector3 DistToTarget = Target.position - transform.position;
        DistToTarget.y = 0.0f;
        // The check is horizontal. The monster is snapped to exactly the standoff distance on the
        // line from the player, at height zero, before attacking.
        if (DistToTarget.sqrMagnitude <= MinDistanceToTarget * MinDistanceToTarget)
        {
            // Reached player, close enough
            DistToTarget.Normalize();
            Vector3 PosAdjust = Target.position - DistToTarget * MinDistanceToTarget;
            PosAdjust.y = 0.0f;
            transform.position = PosAdjust;

            InitAttack();
        }


        // Debug draw search path
        if (PathToTarget != null)
        {
            // Draws the remaining waypoints as red vertical lines for debugging only.
            foreach (NavNode node in PathToTarget)
            {
                Debug.DrawLine(node.transform.position, node.transform.position + Vector3.up * 3.0f, Color.red);
            }
        }

    }

    private void InitAttack()
    {
        State = EState.Attacking;

        // Check if bash target is in view if there is any
        if(CheckPlayerInView(true) == null)
        {
            InitCoolDown();
            return;
        }

        meshAnimation.CrossFade("AttackEv");
    }

    private void UpdateAttack()
    {
        // Try to face the view direction
        Vector3 DistToTarget = Target.position - transform.position;
        DistToTarget.y = 0.0f;

        if(!TargetInView)
        {
            InitCoolDown();
            return;
        }
        
        // Already reached target, we just rotate to face it
        if (DistToTarget.sqrMagnitude <= 3.0f * 3.0f)
        {
            Target.GetComponent<SpookSounds>().PlayIntense();

            // Make sure position is kept somewhat stable after sphere cast collision
            DistToTarget.Normalize();
            Vector3 PosAdjust = Target.position - DistToTarget * MinDistanceToTarget;
            PosAdjust.y = 0.0f;
            transform.position = PosAdjust;

            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(DistToTarget, Vector3.up), Time.deltaTime * ChaseTurnSpeed);
        }
        else
        {
            // Out of reach but still in view: chase again
            InitChase();
        }
    }

    /// <summary>
    /// Called by an event of the AttackEv animation. The same 3 unit horizontal range gates the
    /// damage of 0.8.
    /// </summary>
    private void DoAttack()
    {
        Vector3 DistToTarget = Target.position - transform.position;
        DistToTarget.y = 0.0f;
        if (DistToTarget.sqrMagnitude <= 3.0f * 3.0f)
        {
            Target.GetComponent<PlayerGameController>().ApplyAttack(0.8f);
        }
    }

    private void InitCoolDown()
    {
        State = EState.CoolDown;
        meshAnimation.CrossFade("Idle_standing");

        // Six seconds of idling. A sighting during that time skips straight back to Angry.
        TimeOut = 6.0f;
    }

    private void UpdateCoolDown()
    {
        // Any sighting wins over the timer, so the monster only returns to prowling after six
        // seconds unseen.
        TimeOut -= Time.deltaTime;
        if(TargetInView)
        {
            InitAngry();
        }
        else if( TimeOut < 0.0f)
        {
            InitProwling();
        }
    }

    private Transform CheckPlayerInView(bool bIgnoreFOV = false)
    {
        // Check full range if chasing/attacking
        float SightDist = SightDistance * (State == EState.Prowling ? 1.0f : 2.0f);

        // FOV visualization lines
        if(!bIgnoreFOV)
        {
            // These rotations feed only the debug lines below.
            Quaternion LeftRayRotation = Quaternion.AngleAxis( SightFOV / 2.0f, Vector3.up);
            Quaternion RightRayRotation = Quaternion.AngleAxis(-SightFOV / 2.0f, Vector3.up);
    
            Vector3 LeftRay = LeftRayRotation*(transform.forward);
            Vector3 RightRay = RightRayRotation*(transform.forward);
    
            Debug.DrawLine(transform.position, transform.position + LeftRay * SightDist, Color.magenta);
            Debug.DrawLine(transform.position, transform.position + RightRay * SightDist, Color.magenta);
            Debug.DrawLine(transform.position + LeftRay * SightDist, transform.position + RightRay * SightDist, Color.magenta);
        }

        Transform Player = GameObject.FindWithTag(Tags.Player).transform;
        Vector3 PlayerDir = Player.position - transform.position;
        // Do proximity check
        float SqrDistToPlayer = PlayerDir.sqrMagnitude;
        if (SqrDistToPlayer <= SightDist * SightDist)
        {
            // FOV check
            PlayerDir.Normalize();

            float CosCurDirAngle = Vector3.Dot(transform.forward, PlayerDir);
            // With a SightFOV of 55 the half-angle is 27.5 degrees, whose cosine is about 0.887. A
            // player within 27.5 degrees of forward passes.
            float MaxCosHalfFOV = Mathf.Cos(Mathf.Deg2Rad * SightFOV / 2.0f);

            // Within 3 units (9 squared) the player is noticed in any direction, not just inside
            // the FOV.
            if (bIgnoreFOV || CosCurDirAngle > MaxCosHalfFOV || SqrDistToPlayer <= 9.0f)
            {
                // Do ray cast to check obstacles
                RaycastHit rayhit;
                // The line runs from 1 unit above the monster to 1 unit above the player. The
                // player counts as seen if nothing is hit, or if the first hit is the player or
                // the monster itself.
                if (!Physics.Linecast(transform.position + Vector3.up, Player.position + Vector3.up, out rayhit) || rayhit.collider.gameObject.tag == Tags.Player || rayhit.collider.gameObject == gameObject)
                {
                    // No obstacles, found player!
                    return Player;
                }
            }
        }

        return null;
    }

    private NavNode GetClosestNode(Vector3 point)
    {
        // Scans every tagged node in a linear search on each call, which happens every chase
        // frame. It returns null when no node exists.
        GameObject[] AllNodes = GameObject.FindGameObjectsWithTag(Tags.NavNode);

        GameObject BestCandidate = null;
        float CandidateDist = float.MaxValue;
        foreach (GameObject Node in AllNodes)
        {
            float CurCandidateDist = (Node.transform.position - point).sqrMagnitude;
            if(CurCandidateDist < CandidateDist)
            {
                BestCandidate = Node;
                CandidateDist = CurCandidateDist;
            }
        }

        return BestCandidate != null ? BestCandidate.GetComponent<NavNode>() : null;
    }
	
}
