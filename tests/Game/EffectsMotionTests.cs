/*
 * Drives motion and effect behaviours through the scene's own frame steps: shakes, followers,
 * spinners, camera syncs, animator drivers, object switchers, skeleton colliders, particle
 * triggers and a slot item shuffler. It then checks the transforms, animator states and objects
 * they leave. Each test builds objects with Make, configures components directly or through
 * Scripted's setup callback, and advances time with Step. Step's optional second argument sets the
 * frame's delta, so one half-second step is 0.5 seconds of motion. Tests that use Unity's Random
 * seed it first so their random offsets repeat from run to run.
 */
using System.Collections.Generic;
using SportsData.RandomExtensions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Behaviours that move, animate, switch or emit, run by their own messages and coroutines;
    /// the transforms, animator states and objects they leave are checked.
    /// </summary>
    public class EffectsMotionTests : TechScene
    {
        [Fact]
        public void CameraShakeMovesTheMainCameraAndPutsItBack()
        {
            // Seeding Unity's Random makes the shake offsets repeat, so the first-frame position
            // is reproducible.
            Random.InitState(5);
            var cam = Make("Main").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(1, 2, 3);
            var shake = cam.gameObject.AddComponent<CameraShake>();
            shake.cam = cam;
            shake.Play(0.5f, 0.2f);
            Step();
            Assert.NotEqual(new Vector3(1, 2, 3), cam.transform.position);
            // The window 0.8 to 1.2 is the start x of 1 plus or minus the 0.2 passed as Play's
            // second argument, while z must stay exactly at 3.
            Assert.InRange(cam.transform.position.x, 0.8f, 1.2f);
            Assert.Equal(3f, cam.transform.position.z);
            // Forty more frames are expected to outlast the 0.5 shake, after which the exact
            // starting position must be back, not merely near it.
            Step(40);
            Assert.Equal(new Vector3(1, 2, 3), cam.transform.position);

            // A shake on another camera leaves the main camera alone, and a second Play mid-shake
            // still puts the camera back.
            var side = Make("Side").AddComponent<Camera>();
            side.transform.position = new Vector3(5, 5, 5);
            var sideShake = side.gameObject.AddComponent<CameraShake>();
            sideShake.cam = side;
            sideShake.Play(0.5f, 0.2f);
            Step();
            // Only the side camera's shake ran this frame, so the main camera must still sit at
            // its restored start.
            Assert.Equal(new Vector3(1, 2, 3), cam.transform.position);
            Assert.NotEqual(new Vector3(5, 5, 5), side.transform.position);
            // Restarting while the side camera is offset must still return it to its position from
            // before the first Play, not to the offset it had when the second Play began.
            sideShake.Play(0.5f, 0.2f);
            Step(40);
            Assert.Equal(new Vector3(5, 5, 5), side.transform.position);
        }

        [Fact]
        public void UiShakeMovesTheElementAndPutsItBack()
        {
            var rect = Make("Panel", null, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.anchoredPosition = new Vector2(10, 20);
            var shake = rect.gameObject.AddComponent<UIShake>();
            shake.Play(0.2f, 5f);
            Step();
            Assert.NotEqual(new Vector2(10, 20), rect.anchoredPosition);
            // The y window 15 to 25 is the start y of 20 plus or minus the 5 passed to Play.
            Assert.InRange(rect.anchoredPosition.y, 15f, 25f);
            Step(20);
            Assert.Equal(new Vector2(10, 20), rect.anchoredPosition);

            // Hidden mid-shake, the element goes back and shakes again when next played.
            shake.Play(0.2f, 5f);
            Step();
            // Deactivating mid-shake must put the element back at once, with no frame stepped in
            // between.
            rect.gameObject.SetActive(false);
            Assert.Equal(new Vector2(10, 20), rect.anchoredPosition);
            rect.gameObject.SetActive(true);
            // After reactivation a new Play must move it again, which shows hiding did not leave
            // the shake stuck.
            shake.Play(0.2f, 5f);
            Step();
            Assert.NotEqual(new Vector2(10, 20), rect.anchoredPosition);
        }

        [Fact]
        public void FollowersTrackTheirTargets()
        {
            var parent = Make("Player");
            // Lag is made a child of the player; with _lagAmount 0.5, on the frame after the
            // parent jumps from 0 to 10, it is expected to sit halfway, at 5.
            var lag = Make("Cloth", parent).AddComponent<Lag>();
            lag._lagAmount = 0.5f;
            // A frame before the move, so the lag starts out with the parent at the origin.
            Step();
            parent.transform.position = new Vector3(10, 0, 0);
            Step();
            Assert.Equal(new Vector3(5, 0, 0), lag.transform.position);
            // A Lag added after the jump is expected to start where its parent already is, at 10,
            // with no lag from the origin.
            var lateLag = Make("Scarf", parent).AddComponent<Lag>();
            lateLag._lagAmount = 0.5f;
            Step();
            Assert.Equal(new Vector3(10, 0, 0), lateLag.transform.position);

            var a = Make("A");
            var b = Make("B");
            b.transform.position = new Vector3(10, 0, 0);
            var constraint = Make("Ball").AddComponent<PositionConstraint>();
            constraint.targets = new[] { a.transform, b.transform };
            constraint.currentTarget = 0;
            constraint.nextTarget = 1;
            // With A at 0 as currentTarget and B at 10 as nextTarget, an amount of 0.5 is expected
            // to place the ball midway, at x 5.
            constraint.setAmount(0.5f);
            var lookAt = Make("Head").AddComponent<ObjectLookAt>();
            // The head at the origin looking at B at x 10 should end with its forward along +x.
            lookAt.target = b;
            var shadow = Make("Blob").AddComponent<lockYtozero>();
            // The lockYtozero object follows its rootParent, now at x 10, and is expected to sit
            // 0.01 above y zero and to drop its 30 degree tilt.
            shadow.rootParent = parent;
            shadow.transform.rotation = Quaternion.Euler(30, 0, 0);
            Step();
            Assert.Equal(new Vector3(5, 0, 0), constraint.transform.position);
            Assert.True(Vector3.Distance(Vector3.right, lookAt.transform.forward) < 0.001f);
            Assert.Equal(new Vector3(10, 0.01f, 0), shadow.transform.position);
            Assert.Equal(Quaternion.identity, shadow.transform.rotation);

            // A receiver's head turns to the ball in front of it through the animator's IK pass,
            // and holds its last look while the weight fades with the ball behind.
            var ball = Make("Ball").AddComponent<Interactivity.Ball>();
            ball.transform.position = new Vector3(0, 1, 10);
            // The Animator is requested at creation so LookAtScript has one, and Host.LookAt reads
            // the IK look weight and position back from it.
            var head = Make("Receiver", null, typeof(Animator)).AddComponent<Interactivity.LookAtScript>();
            Step();
            Vector3 look;
            // With the ball ahead at z 10, the full MaxLookWeight and the ball's exact position
            // are expected.
            Assert.Equal(head.MaxLookWeight, Host.LookAt(head.GetComponent<Animator>(), out look));
            Assert.Equal(ball.transform.position, look);
            ball.transform.position = new Vector3(0, 1, -10);
            // Thirty frames with the ball behind are expected to leave the weight strictly between
            // 0.01 and MaxLookWeight minus 0.01, while the look point stays at the ball's last
            // position in front.
            Step(30);
            Assert.InRange(Host.LookAt(head.GetComponent<Animator>(), out look), 0.01f, head.MaxLookWeight - 0.01f);
            Assert.Equal(new Vector3(0, 1, 10), look);
        }

        [Fact]
        public void RotationBehaviourSpinsAboutZ()
        {
            Make("Spinner").AddComponent<RotationBehaviour>().speed = 90f;
            // One step of 0.5 seconds at 90 degrees a second gives 45 degrees about z, checked to
            // three decimals.
            Step(1, 0.5f);
            Assert.Equal(45f, GameObject.Find("Spinner").transform.eulerAngles.z, 3);
        }

        [Fact]
        public void CamerasFollowTheirMasters()
        {
            var master = Make("Master").AddComponent<Camera>();
            master.fieldOfView = 40f;
            master.orthographic = true;
            master.orthographicSize = 7f;
            // The slave is a child of the master with a local offset; SlaveCameraSettings is
            // expected to copy the master's field of view and pull the slave back to the master's
            // origin.
            var slave = Make("Slave", master.gameObject).AddComponent<Camera>();
            slave.transform.localPosition = new Vector3(1, 1, 1);
            slave.gameObject.AddComponent<SlaveCameraSettings>().camera_master = master;
            var ui = Make("UI");
            // SourceCamera is set by name on SyncCameras, which must copy the master's
            // orthographic mode and size to the UI object's camera.
            Scripted<SyncCameras>(ui, s => SceneBuild.Set(s, "SourceCamera", master));
            var uiCam = ui.GetComponent<Camera>();     // SyncCameras requires one
            Step();
            Assert.Equal(40f, slave.fieldOfView);
            Assert.Equal(Vector3.zero, slave.transform.localPosition);
            Assert.True(uiCam.orthographic);
            Assert.Equal(7f, uiCam.orthographicSize);
        }

        [Fact]
        public void MotionTracerColoursItsTrailBySpeed()
        {
            var ball = Make("Ball").AddComponent<MotionTracer>();
            Step();
            ball.transform.position = new Vector3(0.05f, 0, 0);     // 3 units a second: mostly green
            Step();
            Vector3 start, end;
            // The last debug line drawn is the trail segment, expected to end at the ball's new
            // position.
            Color trail = Host.LastDebugLine(out start, out end);
            Assert.Equal(new Vector3(0.05f, 0, 0), end);
            Assert.Equal(0.3f, trail.r, 3);
            Assert.Equal(0.7f, trail.g, 3);
        }

        [Fact]
        public void AnimatorDriversPlayTheirStates()
        {
            // Seeding Unity's Random so any random picks the animator drivers make repeat across
            // runs.
            Random.InitState(3);
            var player = Make("Player");
            var animator = player.AddComponent<Animator>();
            // With a single antic name, PlayOnce can only start Stretch on layer 0.
            var antic = Scripted<PlayRandomAntic>(player, p => p._anticAnimationNames = new[] { "Stretch" });
            antic.PlayOnce();
            Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Stretch"));
            // Twelve one-second steps are expected to have brought Blink on layer 1.
            Step(12, 1f);
            Assert.True(animator.GetCurrentAnimatorStateInfo(1).IsName("Blink"));

            var crowd = Make("Crowd");
            var crowdAnimator = crowd.AddComponent<Animator>();
            crowd.AddComponent<Animation_RandomLoop>();
            // After five one-second steps the random loop must be in one of its three states,
            // whichever one the seed led to.
            Step(5, 1f);
            Assert.Contains(new[] { "In", "Loop", "Out" }, n => crowdAnimator.GetCurrentAnimatorStateInfo(0).IsName(n));

            var button = Make("Toggle");
            var toggleAnimator = button.AddComponent<Animator>();
            var toggle = button.AddComponent<ButtonToggle>();
            Step();
            // Setting isOn is expected to reach the animator's isToggled bool straight away,
            // without a frame.
            toggle.isOn = true;
            Assert.True(toggleAnimator.GetBool("isToggled"));
        }

        [Fact]
        public void AnimateRealTimeUndoesTheTimeScale()
        {
            var go = Make("Menu");
            var animator = go.AddComponent<Animator>();
            var trail = go.AddComponent<TrailRenderer>();
            trail.time = 1f;
            go.AddComponent<AnimateRealTime>();
            // At time scale 0.5 the animator speed should become 1 / 0.5 = 2 and the trail time 1
            // × 0.5 = 0.5, so both keep real-time pace.
            Time.timeScale = 0.5f;
            Step();
            Step();
            // The time scale is global, so it is put back before the asserts; a failing assert
            // would otherwise leave it halved for later tests.
            Time.timeScale = 1f;
            Assert.Equal(2f, animator.speed);
            Assert.Equal(0.5f, trail.time);
        }

        [Fact]
        public void ObjectSwitchersActivateDeactivateAndFixUp()
        {
            var target = Make("Confetti");
            target.SetActive(false);
            // With delay on and delayAmount 1, activation waits a second, and the activator is
            // expected to be disabled right after setup.
            var activator = Scripted<ActivateObject>(Make("Trigger"), a => { a.obj = target; a.delay = true; a.delayAmount = 1f; });
            Assert.False(activator.enabled);
            // At 0.5 seconds the target is still off; two more half-second steps pass the
            // one-second delay.
            Step(1, 0.5f);
            Assert.False(target.activeSelf);
            Step(2, 0.5f);
            Assert.True(target.activeSelf);

            // DisableOnWake turns its own object off as soon as it is added.
            Assert.False(Make("Hidden").AddComponent<DisableOnWake>().gameObject.activeSelf);

            var rect = Make("Panel", null, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.sizeDelta = new Vector2(30, 40);
            // The fixup stretches the rect to its parent (anchorMax 1, sizeDelta 0) and then
            // removes itself; the == null check uses Unity's overloaded equality, which holds for
            // destroyed components.
            var fixup = rect.gameObject.AddComponent<GenUIRectTransformFixup>();
            Assert.Equal(Vector2.one, rect.anchorMax);
            Assert.Equal(Vector2.zero, rect.sizeDelta);
            Assert.True(fixup == null);
        }

        [Fact]
        public void SkeletonCollidersAreFittedToTheBones()
        {
            var body = Make("Player");
            var bones = Make("skeleton", body);
            var root = Make("root_JNT", bones);
            Make("head_JNT", root);
            Make("Lknee_JNT", root);
            // skeletonColliders is added to the body and finds the root, head and knee bones under
            // the skeleton child by their _JNT names; in Colliders mode each of these bones gets
            // its own collider.
            var colliders = body.AddComponent<skeletonColliders>();
            colliders.Type = skeletonColliders.PhysicsType.Colliders;
            colliders.ApplyType();
            Assert.Equal(0.21f, root.GetComponent<CapsuleCollider>().radius);
            Assert.Equal(new Vector3(0, 0.18f, 0.03f), root.transform.Find("head_JNT").GetComponent<SphereCollider>().center);
            Assert.Equal(0.5f, root.transform.Find("Lknee_JNT").GetComponent<CapsuleCollider>().height);

            // Switching to Capsule mode and applying again must remove the per-bone colliders,
            // leaving a single capsule on the root sized by CapsuleTypeRadius; the true argument
            // also counts inactive children.
            colliders.Type = skeletonColliders.PhysicsType.Capsule;
            colliders.CapsuleTypeRadius = 0.6f;
            colliders.ApplyType();
            Assert.Single(body.GetComponentsInChildren<Collider>(true));
            Assert.Equal(0.6f, root.GetComponent<CapsuleCollider>().radius);
        }

        [Fact]
        public void ParticleTriggersPlayTheirSystems()
        {
            var stadium = Make("Stadium");
            var fireworks = Make("Fireworks", stadium);
            var sparks = Make("Sparks", fireworks).AddComponent<ParticleSystem>();
            var emitters = fireworks.AddComponent<PlayEmittersAtTime>();
            // One frame comes before the call, then twelve frames of 0.0425 seconds (about 0.51
            // seconds in all), by which time the child system under Fireworks must be playing.
            Step(1, 0.0425f);
            emitters.playEmittersAtTime();
            Step(12, 0.0425f);
            Assert.True(sparks.isPlaying);

            var hand = Make("hand_JNT", Make("Body", stadium));
            hand.transform.position = new Vector3(2, 1, 0);
            var trigger = stadium.AddComponent<TriggerParticleSystemMulti>();
            // Entry 0 of system_to_trigger pairs with entry 0 of childNodes; the hand_JNT node is
            // found two levels below the stadium, inside Body.
            trigger.system_to_trigger = new[] { Make("Trail").AddComponent<ParticleSystem>() };
            trigger.childNodes = new[] { "hand_JNT" };
            // Playing index 0 must move the trail system to the hand at (2, 1, 0) and start it;
            // stopping the same index ends it.
            trigger.playParticleSystem(0);
            Assert.True(trigger.system_to_trigger[0].isPlaying);
            Assert.Equal(new Vector3(2, 1, 0), trigger.system_to_trigger[0].transform.position);
            trigger.stopParticleSystem(0);
            Assert.False(trigger.system_to_trigger[0].isPlaying);
        }

        [Fact]
        public void SlotAnimationEventShufflesItsItem()
        {
            var slot = Make("Slot", null, typeof(RectTransform)).AddComponent<SlotAnimationEvent>();
            var text = Make("Amount").AddComponent<TextMeshProUGUI>();
            // The same 0 to 100 range serves as both the ticket and the energy range, with its
            // text showing the amount.
            var range = new EnergySlotRewardView.Ranges { minAmount = 0, maxAmount = 100, amountText = text, amountView = Make("View") };
            var item = Scripted<EnergySlotRewardView>(Make("Item", null, typeof(RectTransform)), v =>
            {
                SceneBuild.Set(v, "ticketRanges", new List<EnergySlotRewardView.Ranges> { range });
                SceneBuild.Set(v, "energyRanges", new List<EnergySlotRewardView.Ranges> { range });
            });
            // What the slot machine screen's FillSlots does for a spinning reel item.
            typeof(EnergySlotRewardView).GetMethod("SetRandom", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(item, new object[] { new dortelor.tech.hhRandom(1), new SteppedRange { 10, 90, 10 }, SportsData.EnergyType.ENERGY });
            // SetItem is expected to take the item under the slot's own transform.
            slot.SetItem(item);
            Assert.Same(slot.transform, item.transform.parent);
            var seen = new HashSet<string>();
            for (int i = 0; i < 20; i++)
            {
                // Each AnimationEvent fired on the slot is expected to give the item a freshly
                // drawn amount.
                Host.FireAnimationEvent(slot, "AnimationEvent");
                seen.Add(text.text);
            }
            Assert.True(seen.Count > 1);
            // Every amount seen must lie in 10 to 90, the bounds of the SteppedRange passed to
            // SetRandom; more than one distinct amount across twenty events shows that events
            // reshuffle the item.
            Assert.All(seen, s => Assert.InRange(int.Parse(s), 10, 90));
        }
    }
}
