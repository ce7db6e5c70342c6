/*
 * Defines the tutorial step identifiers and the extra animation kinds. It also defines a message
 * record that pairs a step with its text and animation kind, and the saved tutorial progress: a
 * skip flag and the steps already shown.
 */
using System.Collections.Generic;
using UnityEngine;

public enum TutorialStep
{
    BASE_TUTORIAL, SECOND_STAGE, THIRD_STAGE, NINE_STEP, TWELVE_STEP, CIRCLE_SKIN_TUTORIAL, SECOND_DIALOGUE_SKIN_TUTORIAL, SIXTY_MULTIPLIER_TUTORIAL, FOUR_THOUSAND_SCORE_TUTORIAL,
    CLOSE_DIALOGUE, SECOND_DIALOGUE, THIRD_DIALOGUE, FOURTH_DIALOGUE, FIFTH_DIALOGUE, SEVEN_DIALOGUE,
    EnteringNick, BuildButton, BuildingOfStand1, RawMaterialAtStand, StandFinishedProduction, BuildingOfStand2, UpgradeButton,
    BuildingOfStand3, HumanResources, SelectingWorker, Shift, RepairOfStand, WholeProductionLineWasBuilt, CarWasProduced,
    CarParked, RawMaterials, TrainingOfWorker, Company, Production, Bonuses,
    isConnectedApi
}

public enum AdditionalAnimationType
{
    /// <summary>
    /// Null is an enum member and the zero default, distinct from a null reference.
    /// </summary>
    Null, TELEPORT_ARROW, FIGURES_ROUND, FORWARD_ARROW, IMAGE_NEW_BUTTON_ROUND, IMAGE_RESTART_BUTTON_ROUND, SpriteRenderer, Image
}

public class TutorialMessageData
{
    public TutorialStep name;
    public string message;
    public AdditionalAnimationType additionalAnimationType;

    public TutorialMessageData(TutorialStep name, string message, AdditionalAnimationType additionalAnimationType)
    {
        this.name = name;
        this.message = message;
        this.additionalAnimationType = additionalAnimationType;
    }
}

public class TutorialData
{
    /// <summary>
    /// A new instance starts unskipped with no steps shown. List itself does not stop the same step
    /// being added twice.
    /// </summary>
    public bool skip = false;
    public List<TutorialStep> shownTutorials = new List<TutorialStep>();
}
