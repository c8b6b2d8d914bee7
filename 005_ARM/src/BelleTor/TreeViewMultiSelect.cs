namespace BelleTor
{

    /// <summary>
    /// Members carry implicit values from 0, so Classic is 0 and the default; reordering them
    /// changes any persisted numbers.
    /// </summary>
    public enum TreeViewMultiSelect
    {
        Classic, // Классический 
        NoMulti, // Не разрешен выбор нескольких узлов
        Multi, // Произвольная множественная выборка
        MultiSameBranchAndLevel, // Множественная выборка по одной ветке и одному уровню одновременно
        MultiSameBranch, // Множественная выборка по одной ветке
        MultiSameLevel, // Множественная выборка по одному уровню
        MultiPathToParent, // Множественная выборка вдоль ветки
        MultiPathToParents, // Множественная выборка вдоль веток
        SinglePathToParent, // Одиночный выбор вдоль ветки
        SinglePathToParents // Одиночный выбор вдоль веток
    }
}
