/*
 * Simulates the fishing minigame independently of scene objects; the caller advances it with
 * Step(userInput, timeStep) each frame, after setting mode, rules and fishConfig and calling Init.
 * In Flap mode an AI pattern moves the fish and the player lifts a bar against gravity with
 * momentum; progress grows while the fish is inside the bar and falls otherwise, with a win at 1
 * and a loss at 0. In Simplified mode, holding input pushes the fish up and releasing lets it
 * sink; progress equals the fish position, and durability drains while holding (much faster during
 * random escape periods) and recovers while released. All positions are normalized to 0..1.
 */
using System;
using UnityEngine;

public class FishingProcess
{
    public enum GameMode
    {
        Flap,
        Simplified,
    }

    public enum FishAi
    {
        Sawtooth,
        Escape,
        Random,
        Random2,
        RandomizedSawtooth,
    }

    /// <summary>
    /// Per-fish multipliers applied on top of the Rules.
    /// </summary>
    [Serializable]
    public class FishConfig {
        public FishAi fishAi;

        [Range(0.25f, 4)]
        public float moveSpeedMultiplier = 1;
        [Range(0.25f, 4)]
        public float growthRateMultiplier = 1;
        [Range(0.25f, 4)]
        public float escapeRateMultiplier = 1;

        public FishConfig(FishAi fishAi = FishAi.Sawtooth) {
            this.fishAi = fishAi;
        }

    }

    /// <summary>
    /// barSize is the half-width of the catch zone: the fish counts as inside when abs(fish - bar)
    /// is at most barSize. It also bounds how far the bar can move.
    /// </summary>
    [Serializable]
    public class Rules 
    {
        [Range(0, 0.5f)]
        public float barSize;
        public float barSpeed;
        public float growthRate = 1;
        public float escapeRate = 1;

        /// <summary>
        /// Shared static instance that fields below default to; modify only a Copy.
        /// </summary>
        public static Rules DEFAULT_RULES = new Rules() {
            growthRate = 0.002f,
            escapeRate = 0.005f,
            barSpeed = 1,
            barSize = DEFAULT_BAR_SIZE,
        };

        public static Rules INFINITE_RULES = new Rules()
        {
            growthRate = 0,
            escapeRate = 0,
            barSize = DEFAULT_BAR_SIZE,
            barSpeed = 1f,
        };

        /// <summary>
        /// Fields that are zero or negative leave the value unchanged. Growth, escape and speed
        /// modifiers multiply, while barSize is replaced. Example: growth 0.002 with modifier 1.5
        /// becomes 0.003.
        /// </summary>
        public void Modify(Rules modifiers)
        {
            if (modifiers.growthRate > 0)
            {
                growthRate *= modifiers.growthRate;
            }
            if (modifiers.escapeRate > 0)
            {
                escapeRate *= modifiers.escapeRate;
            }
            if (modifiers.barSize > 0)
            {
                barSize = modifiers.barSize;
            }
            if (modifiers.barSpeed > 0)
            {
                barSpeed *= modifiers.barSpeed;
            }
        }

        /// <summary>
        /// Every field is a float, so the shallow clone is fully independent.
        /// </summary>
        public Rules Copy()
        {
            return (Rules) MemberwiseClone();
        }

        private const float BASE_GROWTH_RATE = 0.002f;
        /// <summary>
        /// Ratio to the default growth rate: 1 for DEFAULT_RULES, 1.5 for 0.003. Simplified mode
        /// uses it for escape timing and durability.
        /// </summary>
        public float getGrowthRatio()
        {
            return growthRate / BASE_GROWTH_RATE;
        }
    }
    public FishConfig fishConfig = new FishConfig(FishingProcess.FishAi.Escape);
    public Rules rules = Rules.DEFAULT_RULES;
    public float fishingBar;
    public float fishPosition;
    public float progress;
    public float durability;

    private const float PROGRESS_MULTIPLIER = 50;
    private const float MAX_MOMENTUM = 1;
    private const float MOMENTUM_CHANGE_PER_SECOND = 12;

    // Lifetime of the entire minigame
    private enum State {
        Playing,
        Win,
        Loose,
    }
    /// <summary>
    /// Starts as Loose, so IsRunning is false until Init.
    /// </summary>
    private State state = State.Loose;

    private const float MIN_DIRECTION_CHANGE_INTERVAL = 0.5f;
    /// <summary>
    /// Seconds since the AI last committed to a move, increased by Step; the AI decides again after
    /// MIN_DIRECTION_CHANGE_INTERVAL.
    /// </summary>
    private float lastDirectionalChangeTime = 0;

    private const float DEFAULT_BAR_SIZE = 0.14f;

    private float fishV = 0;
    private float steps = 0;

    public GameMode mode = GameMode.Flap;
    /// <summary>
    /// Bar velocity in Flap mode, clamped to plus or minus MAX_MOMENTUM.
    /// </summary>
    private float momentum = 0;
    private float aiDirection = 0;
    private float aiSpeed = 0.7f;

    private const float SIMPLIFIED_MODE_MOVEMENT_MULTIPLIER = 0.06f;
    
    // =============== Simplifided mode
    private const float SIMPLIFIED_MODE_ESCAPE_MULTIPLIER = 0.75f;
    /// <summary>
    /// Simplified mode alternates between calm periods of ESCAPE_TIME_INTERVALS seconds and escape
    /// periods whose length depends on the growth ratio.
    /// </summary>
    private float timeSinceLastEscape = 0;
    private float currentEscapeTime = 0;
    public bool isEscaping { get; private set; }
    private const float ESCAPE_TIME_INTERVALS = 1.8f;
    private const float ESCAPE_TIME_MAX = 0.75f;
    // ===============

    public void Init()
    {
        if (mode == GameMode.Flap) 
        {
            progress = 0.5f;
            fishingBar = 0.5f;
        }
        else if (mode == GameMode.Simplified) 
        {
            durability = 1; // full durability, aka 100%
            progress = 0.25f;
            isEscaping = false;
            timeSinceLastEscape = 0;
            
            fishingBar = 0.25f;
        }
        fishPosition = (mode == GameMode.Simplified) ? 0.25f : 0;

        state = State.Playing;
        steps = 0;
        fishV = 0;
        momentum = 0;
    }

    public bool IsGameOver()
    {
        return state != State.Playing;
    }

    public bool IsRunning()
    {
        return state == State.Playing;
    }

    public void Stop()
    {
        state = State.Loose;
    }
    public bool IsWin()
    {
        return state == State.Win;
    }

    /// <summary>
    /// Returns the next fish position before clamping. It reads Time.deltaTime rather than Step's
    /// timeStep.
    /// </summary>
    float AiPreferredPosition()
    {
        float preferredPosition = fishPosition;
        float timeStep = Time.deltaTime;
        switch (fishConfig.fishAi)
        {   
            // Bounces at base speed 0.7, reversing when it crosses an edge. Example: barSpeed 1,
            // multiplier 1 and dt 0.02 move it 0.014 per frame.
            case FishAi.Sawtooth: 
            if (Mathf.Abs(fishV) <= 0)
            {
                fishV = 0.7f;
            }
            preferredPosition += fishV * rules.barSpeed * timeStep * fishConfig.moveSpeedMultiplier;
            if (preferredPosition <= 0 || preferredPosition >= 1)
            {
                fishV = -fishV;
            }
            break;
            // Same bounce, with a random speed factor from 0.5 to 1.1 chosen every 0.5 s.
            case FishAi.RandomizedSawtooth:
            if (lastDirectionalChangeTime >= MIN_DIRECTION_CHANGE_INTERVAL)
            {
                aiSpeed = UnityEngine.Random.Range(0.5f, 1.1f);
                lastDirectionalChangeTime = 0;
            }
            if (Mathf.Abs(fishV) <= 0)
            {
                fishV = 0.7f;
            }
            preferredPosition += fishV * rules.barSpeed * timeStep * fishConfig.moveSpeedMultiplier * aiSpeed;
            if (preferredPosition <= 0 || preferredPosition >= 1)
            {
                fishV = -fishV;
            }
            break;
            // Moves away from the bar; the timer resets only when the direction actually flips.
            // When fish and bar are both near the same edge, the fish heads back toward the middle
            // at full barSpeed. Example: barSize 0.14, fish below 0.28 and bar below 0.21 give
            // direction +1.
            case FishAi.Escape:
            {
                if (lastDirectionalChangeTime >= MIN_DIRECTION_CHANGE_INTERVAL)
                {
                    var newDirection = (fishPosition < fishingBar) ? -1 : 1;
                    if (Mathf.Abs(newDirection - aiDirection) > 0.1f)
                    {
                        lastDirectionalChangeTime = 0;
                    }
                    aiDirection = newDirection;
                    aiSpeed = rules.barSpeed * 0.7f;
                    if ((fishPosition < 2 * rules.barSize && fishingBar < 1.5f * rules.barSize) || (fishPosition > 1 - 2 * rules.barSize && fishingBar > 1 - 1.5f * rules.barSize))
                    {
                        aiDirection = fishPosition < 0.5 ? 1 : -1;
                        aiSpeed = rules.barSpeed;
                    }
                    // Applied to aiSpeed once each time it is recomputed above.
                    aiSpeed *= fishConfig.moveSpeedMultiplier;
                }
                preferredPosition += aiDirection * aiSpeed * timeStep;
            }
            break;
            // Picks a random acceleration in [-1, 1] with magnitude at least 0.5 every 0.5 s;
            // velocity is clamped to plus or minus 1.
            case FishAi.Random:
            {
                if (lastDirectionalChangeTime >= MIN_DIRECTION_CHANGE_INTERVAL)
                {
                    aiDirection = 2 * (UnityEngine.Random.value - 0.5f);
                    if (Mathf.Abs(aiDirection) < 0.5f)
                    {
                        aiDirection = Mathf.Sign(aiDirection) * 0.5f;
                    }
                    lastDirectionalChangeTime = 0;
                }

                fishV += aiDirection * timeStep;
                preferredPosition += fishV * rules.barSpeed * timeStep * fishConfig.moveSpeedMultiplier;
                if (preferredPosition <= 0 || preferredPosition >= 1)
                {
                    fishV = -fishV;
                }
                fishV = Mathf.Clamp(fishV, -1, 1);
            }
            break;
            // Picks a new velocity in [-0.25, 0.25) every 0.5 s.
            case FishAi.Random2:
            {
                if (lastDirectionalChangeTime >= MIN_DIRECTION_CHANGE_INTERVAL)
                {
                    fishV = 0.5f * (UnityEngine.Random.value - 0.5f);
                    lastDirectionalChangeTime = 0;
                }
                preferredPosition += fishV * rules.barSpeed * timeStep * fishConfig.moveSpeedMultiplier;
                if (preferredPosition <= 0 || preferredPosition >= 1)
                {
                    fishV = -fishV;
                }
            }
            break;
        }
        return preferredPosition;
    }

    /// <summary>
    /// In Simplified mode, holding pushes the fish up and releasing lets it sink. Example with
    /// default rules: (1 + 1 + 0.14) x 0.06 = 0.128 per second up. The sink rate is 0.75 per second
    /// times moveSpeedMultiplier, and a third of that during an escape.
    /// </summary>
    void MoveFish(float userInput, float timeStep)
    {
        if (mode == GameMode.Flap) 
        {
            var preferredPosition = AiPreferredPosition();
            fishPosition = Mathf.Clamp(preferredPosition, 0, 1);
        } else if (mode == GameMode.Simplified)
        {
            var move = 0f;
            if (userInput > 0.1f)
            {
                // fish is trying to go the opposite direction, make it slower
                move = timeStep * (fishConfig.growthRateMultiplier + rules.barSpeed + rules.barSize) * SIMPLIFIED_MODE_MOVEMENT_MULTIPLIER;
            } else {
                if (isEscaping)
                {
                    move = - timeStep * fishConfig.moveSpeedMultiplier * SIMPLIFIED_MODE_ESCAPE_MULTIPLIER / 3;
                }
                else 
                {
                    move = - timeStep * fishConfig.moveSpeedMultiplier * SIMPLIFIED_MODE_ESCAPE_MULTIPLIER;
                }
            }
            fishPosition = Mathf.Clamp(fishPosition + move, 0, 1);
        }
    }

    /// <summary>
    /// Flap mode clamps progress and decides win or loss at the bounds. Simplified mode loses when
    /// durability or progress reaches 0, and wins at progress 1.
    /// </summary>
    void CheckEndCondition()
    {
        if (mode == GameMode.Flap)
        {
            if (progress <= 0) {
                progress = 0;
                state = State.Loose;
            }
    
            if (progress >= 1)
            {
                progress = 1;
                state = State.Win;
            }
        } else if (mode == GameMode.Simplified)
        {
            if (durability <= 0 || progress <= 0)
            {
                progress = 0;
                state = State.Loose;
            } else if (progress >= 1)
            {
                state = State.Win;
            }
        }
    }

    /// <summary>
    /// Flap mode: a press adds 12 momentum per second, doubled while still falling, and release
    /// subtracts gravity 2.6 per second. The bar moves momentum x barSpeed per second, and momentum
    /// stops once the bar passes the barSize margins.
    /// </summary>
    void ProcessUserInput(float userInput, float timeStep)
    {
        if (mode == GameMode.Flap) 
        {
            float gravity = 2.6f;
            if (userInput > 0.1) 
            {    
                if (momentum < 0)
                {
                    momentum += userInput * timeStep * MOMENTUM_CHANGE_PER_SECOND * 2; 
                }
                else 
                {
                    momentum += userInput * timeStep * MOMENTUM_CHANGE_PER_SECOND; 
                }
            } else {
                momentum -= gravity * timeStep; 
            }
            momentum = Mathf.Clamp(momentum, -MAX_MOMENTUM, MAX_MOMENTUM);
             
            fishingBar += momentum * rules.barSpeed * timeStep; 
            if (fishingBar < rules.barSize || fishingBar > 1 - rules.barSize)
            {
                momentum = 0;
            }
        } else if (mode == GameMode.Simplified) 
        {
            // Decorative for UI
            fishingBar = fishPosition;

            // Timer & random events to make fish escape sometimes
            if (isEscaping)
            {
                currentEscapeTime += timeStep;
                // Defaults to 0.75 s. Past 75% of that time, each step has a 1 in 5 chance (Range
                // over ints 0 to 4) to end the escape; it always ends once the full time has
                // passed.
                var minTimeBeforeChance = ESCAPE_TIME_MAX / rules.getGrowthRatio();
                var escape = false;

                if (currentEscapeTime > minTimeBeforeChance * 0.75f)
                {
                    if (UnityEngine.Random.Range(0, 5) < 1)
                    {
                        escape = true;
                    }
                }

                if (!escape)
                {
                    escape = currentEscapeTime > minTimeBeforeChance;
                }

                if (escape)
                {
                    timeSinceLastEscape = 0;
                    isEscaping = false;
                }
            } else 
            {
                // A new escape period starts after ESCAPE_TIME_INTERVALS seconds of calm.
                timeSinceLastEscape += timeStep;
                if (timeSinceLastEscape > ESCAPE_TIME_INTERVALS)
                {
                    isEscaping = true;
                    currentEscapeTime = 0;
                }
            }
        }
        // Keeps the bar within [barSize, 1 - barSize] in both modes.
        fishingBar = Mathf.Clamp(fishingBar, rules.barSize, 1 - rules.barSize);
    }

    void UpdateProgress(float userInput, float timeStep)
    {
        if (mode == GameMode.Flap)
        {
            bool barHasFish = false;
            // With default rules, progress gains 0.002 x 50 = 0.1 per second while the fish is
            // inside and loses 0.25 per second outside, so a start at 0.5 wins after 5 s of
            // continuous holding.
            barHasFish = Mathf.Abs(fishPosition - fishingBar) <= rules.barSize; 
    
            progress += (barHasFish ? 
                rules.growthRate * fishConfig.growthRateMultiplier : 
                - rules.escapeRate * fishConfig.escapeRateMultiplier) * timeStep * PROGRESS_MULTIPLIER;
        } else if (mode == GameMode.Simplified) 
        {
            progress = fishPosition;
            if (userInput > 0.1f) 
            {
                if (isEscaping)
                {
                    // Drain during an escape is kept between 0.8 and 1.0 per second whatever
                    // escapeRateMultiplier is.
                    var dura = timeStep * fishConfig.escapeRateMultiplier;
                    dura = Mathf.Clamp(dura, timeStep * 0.8f, timeStep);
                    durability -= dura;
                } else {
                    durability -= timeStep * 0.05f / rules.getGrowthRatio();
                }
            } else {
                // Recovery grows steeply with upgrades: 1.5 per second at ratio 1, about 1.5 x
                // 1.5^10 (roughly 86) at ratio 1.5.
                durability += timeStep * 1.5f * Mathf.Pow(rules.getGrowthRatio(), 10);
            }
            durability = Mathf.Clamp(durability, 0, 1);
        }
    }
        
    /// <summary>
    /// Order matters: the fish moves, then the bar follows, then progress uses both positions, and
    /// only then is the end checked. Returns false once the game is won or lost.
    /// </summary>
    public bool Step(float userInput, float timeStep)
    {
        lastDirectionalChangeTime += timeStep;
        MoveFish(userInput, timeStep);
        ProcessUserInput(userInput, timeStep);
        UpdateProgress(userInput, timeStep);

        CheckEndCondition();
        steps += 1;
        
        if (IsGameOver())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Simplified mode shows durability in the bar; Flap mode shows progress.
    /// </summary>
    public float getBarProgress()
    {
        if (mode == GameMode.Simplified) {
            return durability;
        }
        return progress;
    }
}
